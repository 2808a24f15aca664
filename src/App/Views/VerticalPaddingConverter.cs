/*
 * Returns padding of 45 for PageDirection.Vertical and 0 for any other direction. The unboxing
 * cast throws if the bound value is null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views {
	public sealed class VerticalPaddingConverter : IValueConverter {
		public VerticalPaddingConverter() { }
		public object Convert(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return (PageDirection)a == PageDirection.Vertical ? 45 : 0;
		}

		public object ConvertBack(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return null;
		}
	}
}
