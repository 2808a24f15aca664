/*
 * Returns an offset of 30 for PageDirection.Vertical and 0 for any other direction. It suits
 * one-way bindings only, since ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views {
	public sealed class VerticalOffsetConverter : IValueConverter {
		public VerticalOffsetConverter() { }
		public object Convert(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return (PageDirection)a == PageDirection.Vertical ? 30 : 0;
		}

		public object ConvertBack(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return null;
		}
	}
}
