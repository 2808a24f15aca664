/*
 * Strips every occurrence of one fixed substring from the bound string and parses the rest with
 * int.Parse. That call throws on text that is not a valid integer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Views {
	public sealed class StringToIntConverter : IValueConverter {
		public StringToIntConverter() { }
		public object Convert(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return int.Parse(((string)a).Replace(CallerCheck.anw(1061127965), string.Empty));
		}

		public object ConvertBack(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return null;
		}
	}
}
