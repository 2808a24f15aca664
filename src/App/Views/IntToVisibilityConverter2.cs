/*
 * Shows an element only when the bound value equals 1, accepting either an int or any value whose
 * text parses as an int.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
	public sealed class IntToVisibilityConverter2 : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			int num = 0;
			if (value is int)
			{
				num = (int)value;
			}
			else if (value != null)
			{
				// A failed parse sets num to 0, so text such as "abc" is collapsed.
				int.TryParse(value.ToString(), out num);
			}
			// Worked case: "1" gives Visible, while 2, "2" or null give Collapsed.
			if (num != 1)
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
