/*
 * Maps an integer index to a width for a binding: fifty units per index step, capped at a fixed
 * 225 once the index passes four.
 */
using System;
using System.Windows.Data;

namespace App.Views
{
    public sealed class IndexToWidthConverter : IValueConverter
    {
        public IndexToWidthConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            var number = (int)value;

            var width = 50;

            // Example: 3 gives 150, 4 gives 200, and 5 or more gives 225.
            if (number > 4)
            {
                return 225;
            }

            return number * width;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            return null;
        }
    }
}
