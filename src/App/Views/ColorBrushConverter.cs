/*
 * Turns a ReadingTheme binding value into a brush for WPF bindings. It only converts one way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Views;

public sealed class ColorBrushConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// The discarded cast only checks the type, so a value of another type throws. Every theme
		// gets the same black brush.
		_ = (ReadingTheme)value;
		return new SolidColorBrush(Colors.Black);
	}

	public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
