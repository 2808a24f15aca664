/*
 * Turns a bool into an image by loading one of two image URIs. ConvertBack returns null, so the
 * binding works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace App.Views;

/// <summary>
/// bool을 통해 Active 이미지 판단
/// </summary>
public sealed class BoolToImageConverter2: IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        // The direct cast means a null or non-bool value throws here instead of getting a fallback
        // image.
        return new BitmapImage(new Uri((bool)value ? "vXVGkGhGwYNXfMQHG/Pc62MOh1XoYN703wVdjSl1C3CgNOXYjgeVp6k=" : "vXVGkGhGwYNXfMQHG/Pc62MOh1XoYN203gVdjSl1C3CgNOXYjgeVp6k=", UriKind.RelativeOrAbsolute));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        return null;
    }
}
