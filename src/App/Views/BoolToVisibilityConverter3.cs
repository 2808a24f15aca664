/*
 * Maps a bool binding value to element visibility, showing the element for true and collapsing it
 * for false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
	public sealed class BoolToVisibilityConverter3 : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Collapsed rather than Hidden, so a false value also frees the element's layout
			// space.
			if (!(bool)value)
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}

		/// <summary>
		/// Only the forward direction is implemented; returning null leaves nothing to write back
		/// to the source.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
