/*
 * Converts a TextColorScheme into a text brush. WHITE builds a new white SolidColorBrush, and
 * BLACK and every other value read brushes from the application's resources.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Views;

/// <summary>
/// 텍스트 색상 스킴에 따른 Brush 반환
/// </summary>
public sealed class ColorToBrushConverter: IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        TextColorScheme result = (TextColorScheme)value;

        if(result == TextColorScheme.WHITE) {
            return new SolidColorBrush(Colors.White);
        }
        else if(result == TextColorScheme.BLACK) {
            // The as cast gives null if the resource under this key is not a SolidColorBrush.
            return Application.Current.Resources["SSA5BCdsAQsvJgt2XA=="] as SolidColorBrush;
        }
        else {
            // Any scheme other than WHITE or BLACK falls through to this second resource key.
            return Application.Current.Resources["SSA5BCdCAQsvJgt2XA=="] as SolidColorBrush;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        return null;
    }
}
