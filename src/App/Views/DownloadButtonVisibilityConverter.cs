/*
 * Decides whether a download button is shown from three bound values: a nullable flag, a
 * ReadingState and a bool.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
	public sealed class DownloadButtonVisibilityConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// A missing or non-bool first value counts as false.
			bool? flag = values[0] as bool?;
			if (!flag.HasValue)
			{
				flag = false;
			}
			// While the state binding has not produced a value yet, the button stays collapsed.
			if (values[1] == DependencyProperty.UnsetValue)
			{
				return Visibility.Collapsed;
			}
			ReadingState state = (ReadingState)values[1];
			if ((bool)values[2])
			{
				return Visibility.Collapsed;
			}
			// Worked case: values (null, FAILED, false) pass every check above and reach the flag
			// test, giving Visible.
			if (state == ReadingState.NONE || state == ReadingState.RUNNING)
			{
				return Visibility.Collapsed;
			}
			if (!flag.Value)
			{
				return Visibility.Visible;
			}
			return Visibility.Collapsed;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
