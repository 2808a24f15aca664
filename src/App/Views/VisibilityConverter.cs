/*
 * Converts an int to Visible when it is non-zero and to Hidden when it is zero; Hidden keeps the
 * element's layout space, unlike Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views;

public sealed class VisibilityConverter : IValueConverter
{
	public VisibilityConverter()
	{
	}

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// A boxed value of any other type, even a long, throws InvalidCastException.
		var num = (int)value;
		return num != 0 ? Visibility.Visible : Visibility.Hidden;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
