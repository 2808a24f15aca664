/*
 * Shows an element when the bound string is null or equals one fixed value, and collapses it for
 * every other string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views;

/// <summary>
/// 문자열 value가 Null 이거나 지정 값일 경우 'Visible' / 이 외는 'Collapsed'
/// </summary>
public sealed class StringToVisibilityConverter2: IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        // The == comparison is ordinal and case-sensitive, so only an exact match stays visible.
        string stringValue = (string)value;

        if(stringValue == null)
            return Visibility.Visible;
        else
            return (stringValue == "SSA5BC9nAQsvJgt2XA==") ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        return null;
    }
}
