/*
 * Maps a status value, compared by its ToString text, to one of three results produced by
 * CallerCheck.anw. The third and fourth inputs share a result, and an unmatched text gets the same
 * result as the first.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Views;

public sealed class StatusIconConverter : IValueConverter
{
	public StatusIconConverter()
	{
	}

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// A null value throws NullReferenceException here.
		var text = value.ToString();
		if (text == CallerCheck.anw(1061140986))
		{
			return CallerCheck.anw(1061102328);
		}

		if (text == CallerCheck.anw(1061139370))
		{
			return CallerCheck.anw(1061102314);
		}

		if (text == CallerCheck.anw(1061140944))
		{
			return CallerCheck.anw(1061102108);
		}

		if (text == CallerCheck.anw(1061134636))
		{
			return CallerCheck.anw(1061102108);
		}

		return CallerCheck.anw(1061102328);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
