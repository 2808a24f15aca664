/*
 * Maps a bool to opacity: 0.5 for true and 1 for false. ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Views;

/// <summary>
/// bool을 통해 오버레이 여부 판단
/// </summary>
public sealed class BoolToOpacityConverter2: IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        // The conditional's type is double, so false yields 1.0, not an int.
        return (bool)value ? 0.5 : 1;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        return null;
    }
}
