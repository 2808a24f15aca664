/*
 * Turns a ReadingTheme value into the translation of its name, for one-way bindings. ConvertBack
 * returns null, and a value of another type makes the cast throw.
 */
namespace App.Views {
    using System;
    using System.Windows.Data;


    public sealed class LocalizedTextConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return StringExtensions.Translate(((ReadingTheme)value).ToString());
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
