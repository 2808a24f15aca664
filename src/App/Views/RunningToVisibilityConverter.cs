/*
 * Makes an element visible only while a bound ReadingState is RUNNING.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
	public sealed class RunningToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Every other state, including NONE and FAILED, collapses the element.
			if ((ReadingState)value != ReadingState.RUNNING)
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
