/*
 * Loads a thumbnail BitmapImage from a file path. It returns null when the path is null, empty,
 * missing on disk or fails to load.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace App.Views;

/// <summary>
/// 경로에 데이터 존재 유무를 판단하여 BitmapImage 반환
/// </summary>
public sealed class FilePathToImageConverter: IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        string path = ((string)value);

        if(path == null || path.IsEmpty()) {
            return null;
        }

        if(!File.Exists(path)) {
            return null;
        }

        try {
            BitmapImage result = new BitmapImage();
            result.BeginInit();
            // OnLoad reads the whole file during EndInit, so the file is not held open after
            // loading.
            result.CacheOption = BitmapCacheOption.OnLoad;
            // Decodes at 200 pixels wide. DecodePixelHeight is left unset, so the height scales to
            // keep the aspect ratio.
            result.DecodePixelWidth = 200;
            result.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
            result.EndInit();
            result.Freeze();
            return result;
        }
        catch(Exception) {
            return null;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        return null;
    }
}
