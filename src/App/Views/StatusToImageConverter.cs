/*
 * Picks one of three image paths by comparing a status string with two known values, falls back to
 * the third path for any other value, and returns it as a bitmap for display.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace App.Views
{
    public sealed class StatusToImageConverter : IValueConverter
    {
        public StatusToImageConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            var status = (string)value;
            var imagePath = string.Empty;

            if (status.Equals(KnownValues.PrimaryValue))
            {
                imagePath = CallerCheck.GetText(1061097762);
            }
            else if (status.Equals(KnownValues.SecondaryValue))
            {
                imagePath = CallerCheck.GetText(1061097852);
            }
            else
            {
                imagePath = CallerCheck.GetText(1061097649);
            }

            // The path goes straight to Uri, so it must be an absolute address; a null status
            // throws earlier, at the Equals call.
            return new BitmapImage(new Uri(imagePath));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            return null;
        }
    }
}
