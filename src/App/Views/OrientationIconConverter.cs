/*
 * Chooses one of two fixed strings for a PageDirection: the first for Vertical and the second for
 * every other value. Binding back returns null.
 */
using System;
using System.Windows.Data;

namespace App.Views {
	public sealed class OrientationIconConverter : IValueConverter {
		public OrientationIconConverter() { }
		public object Convert(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return (PageDirection)a == PageDirection.Vertical ? CallerCheck.anw(1061107169) : CallerCheck.anw(1061102108);
		}

		public object ConvertBack(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return null;
		}
	}
}
