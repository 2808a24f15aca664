/*
 * Maps a WindowState to Visible when Maximized and to Hidden otherwise, so the element keeps its
 * layout space while invisible. ConvertBack returns null.
 */
namespace App.Views {
    using System;
    using System.Windows.Data;


    public sealed class MaximizedVisibilityConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if ((System.Windows.WindowState)value == System.Windows.WindowState.Maximized) return System.Windows.Visibility.Visible; else return System.Windows.Visibility.Hidden;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
