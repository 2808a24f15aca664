/*
 * Turns an ImageSource into its height for binding, using zero when no image is set.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Views
{
	public sealed class ImageHeightConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ImageSource imageSource = (ImageSource)value;
			if (imageSource == null)
			{
				// Null yields a boxed int 0; otherwise the result is the source's double Height.
				return 0;
			}
			return imageSource.Height;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
