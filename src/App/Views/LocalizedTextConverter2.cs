/*
 * Displays a FitMode value as translated text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Views
{
	public sealed class LocalizedTextConverter2 : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The enum member's name is used as the translation key.
			return StringExtensions.Translate(((FitMode)value).ToString());
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
