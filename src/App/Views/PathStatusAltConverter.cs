/*
 * Maps a file path to 215 when it is null, empty by IsEmpty or not an existing file (File.Exists
 * is also false for a directory), and to 0 otherwise.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace App.Views;

public sealed class PathStatusAltConverter : IValueConverter
{
	public PathStatusAltConverter()
	{
	}

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// A value that is not a string throws InvalidCastException here.
		var text = (string)value;
		if (text == null || text.IsEmpty())
		{
			return 215;
		}

		if (!System.IO.File.Exists(text))
		{
			return 215;
		}

		return 0;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
