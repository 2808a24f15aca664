/*
 * Converts an int count into a size that grows by 50 per step.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views {
	public sealed class StepSizeConverter : IValueConverter {
		public StepSizeConverter() { }

		public object Convert(object a, Type e, object s, System.Globalization.CultureInfo v) {
			int offSet = 50;
			int baseSize = 75;
			int multiplier = (int)a;
			// Counts above 4 are capped at 4 with a base of 75, giving 275. Otherwise the base is
			// 50, so 2 gives 150 and 4 gives 250.
			if (multiplier > 4) {
				multiplier = 4;
			} else {
				baseSize = 50;
			}

			return (multiplier * offSet) + baseSize;
		}

		public object ConvertBack(object a, Type e, object s, System.Globalization.CultureInfo v) {
			return null;
		}
	}
}
