/*
 * Passes a string through unchanged unless it equals one fixed value, which is replaced by the
 * extensionless name of the file DocumentHelper.GetLatestCollectionFile returns; ConvertBack
 * returns null.
 */
using System;
using System.Windows;
using System.Windows.Controls;



namespace App.Views
{
    public sealed class FileNameConverter : System.Windows.Data.IValueConverter
    {
        public FileNameConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = (string)value;
            if (text == CallerCheck.anw(1061137381))
            {
                return System.IO.Path.GetFileNameWithoutExtension(DocumentHelper.GetLatestCollectionFile());
            }
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
