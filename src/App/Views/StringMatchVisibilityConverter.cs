/*
 * Makes an element visible only when the bound string equals one fixed string, using ordinal
 * comparison. Null or any other text collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views {
	public sealed class StringMatchVisibilityConverter : IValueConverter {
		public StringMatchVisibilityConverter() { }

		public object Convert(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return (string)a == CallerCheck.anw(1061145205) ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return null;
		}
	}
}
