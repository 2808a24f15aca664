/*
 * Collapses an element when the bound string is null or when the IsEmpty extension reports it
 * empty, and shows it otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views {
	public sealed class StringToVisibilityConverter : IValueConverter {
		public StringToVisibilityConverter() { }
		public object Convert(object a, Type e, object s, System.Globalization.CultureInfo v) {
			string guncellemenotu = (string)a;
			// The null check comes first, so IsEmpty is never called on a null value.
			if (guncellemenotu == null) {
				return Visibility.Collapsed;
			}

			return guncellemenotu.IsEmpty() ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return null;
		}
	}
}
