/*
 * Picks one of two fixed image URIs for a PageDirection, the first for its zero value and the
 * second for any other, and returns it as a bitmap. ConvertBack returns null.
 */
namespace App.Views {
    using System;
    using System.Windows.Data;


    public sealed class StateImageConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return new System.Windows.Media.Imaging.BitmapImage(new Uri((PageDirection)value == 0 ? CallerCheck.anw(1061117658) : CallerCheck.anw(1061117575), UriKind.RelativeOrAbsolute));
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
