/*
 * Clamps a width to at least 450. Null gives 0, values up to 450 give 450 (for example 300 becomes
 * 450), and larger values such as 600 pass through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Views;

/// <summary>
/// Width가 450(min) 이하일 경우 450 / 초과일 경우 그대로 반환
/// </summary>
public sealed class MinWidthConverter: IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        if(value == null) {
            return 0;
        }
        else {
            // The unboxing cast needs a boxed double; a boxed int throws InvalidCastException.
            double result = (double)value;

            if(result <= 450) {
                return 450;
            }
            else {
                return result;
            }
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
        return null;
    }
}
