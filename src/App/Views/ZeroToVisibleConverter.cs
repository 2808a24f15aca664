/*
 * Shows an element only when the bound int equals 0 and collapses it otherwise. The unboxing cast
 * throws if the value is null or is not an int.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Views {
	public sealed class ZeroToVisibleConverter : IValueConverter {
		public ZeroToVisibleConverter() { }
		public object Convert(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return (int)a == 0 ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return null;
		}
	}
}
