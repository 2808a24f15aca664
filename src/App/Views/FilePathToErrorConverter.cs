/*
 * Maps a file path to a number: 165 when the path is null, empty or names no existing file,
 * otherwise 0.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace App.Views;

/// <summary>
/// 파일 존재 유무를 판단하여 165 / 0 반환
/// </summary>
public sealed class FilePathToErrorConverter: IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        // The direct cast throws on a non-string value, but null passes through to the check
        // below.
        string path = (string)value;

        if(path == null || path.IsEmpty()) {
            return 165;
        }

        if(!File.Exists(path)) {
            return 165;
        }

        return 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        return null;
    }
}
