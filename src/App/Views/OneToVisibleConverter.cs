/*
 * Shows an element only when the bound int equals 1 and collapses it for any other value. The
 * unboxing cast throws if the value is null or is not an int.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views {
	public sealed class OneToVisibleConverter : IValueConverter {
		public OneToVisibleConverter() { }

		/// <summary>
		/// Converter to convert a integer to Visibility
		/// </summary>
		public object Convert(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return (int)a == 1 ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return null;
		}
	}
}
