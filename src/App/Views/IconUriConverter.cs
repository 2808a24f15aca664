/*
 * Turns a ReadingTheme value into a bitmap whose URI is its name placed between two fixed strings,
 * for one-way bindings. ConvertBack returns null, and a value of another type makes the cast
 * throw.
 */
namespace App.Views {
    using System;
    using System.Windows.Data;


    public sealed class IconUriConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(CallerCheck.anw(1061110819) + ((ReadingTheme)value).ToString() + CallerCheck.anw(1061144893), UriKind.RelativeOrAbsolute));
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
