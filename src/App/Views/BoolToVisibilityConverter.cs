/*
 * Maps a bool binding value to WPF visibility with inverted sense. It only converts one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views;

public sealed class BoolToVisibilityConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// True collapses the element and false shows it. A null or non-bool value makes the cast
		// throw.
		return (!(bool)value) ? Visibility.Visible : Visibility.Collapsed;
	}

	public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
