/*
 * Shows an element only while a reading state is Loading and collapses it for every other state;
 * the reverse direction returns null, so bindings using it are one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    public sealed class ZeroToVisibilityConverter : IValueConverter
    {
        public ZeroToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            // A value that is not a ReadingState fails at this cast.
            var status = (ReadingState)value;

            if (status == ReadingState.Loading)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            return null;
        }
    }
}
