/*
 * Turns a bound bool into 95 when true and 60 when false; a non-bool value makes the cast throw,
 * and ConvertBack always returns null, so only one-way conversion works.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using valtara;


namespace App.Views
{
    public sealed class BoolToWidthConverter2 : System.Windows.Data.IValueConverter
    {
        public BoolToWidthConverter2()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? 95 : 60;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
