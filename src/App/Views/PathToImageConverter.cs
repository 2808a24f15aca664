/*
 * Loads a BitmapImage from the bound string read as an absolute URI; the Uri constructor throws
 * for null or relative strings, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;


namespace App.Views
{
    public sealed class PathToImageConverter : IValueConverter
    {
        public PathToImageConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new BitmapImage(new Uri((string)value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
