/*
 * Turns a bound bool into a width: 95 for true and 60 for false. The unboxing cast throws if the
 * value is null or is not a bool.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views {
	public sealed class BoolToWidthConverter : IValueConverter {
		public BoolToWidthConverter() { }
		public object Convert(object userName, Type targetUnit, object parameter, CultureInfo culture) {
			return (bool)userName ? 95 : 60;
		}

		public object ConvertBack(object userName, Type targetUnit, object parameter, CultureInfo culture) {
			return null;
		}
	}
}
