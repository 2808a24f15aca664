using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Views {
	/// <summary>
	/// Converter to add an offset on the actual width
	/// </summary>
	public sealed class MarginReductionConverter : IValueConverter {
		public MarginReductionConverter() { }
		public object Convert(object a, Type e, object s, CultureInfo v) {
			// Input must be a boxed double. Example: 400 gives 340; anything at or under 60 gives
			// 0.
			var newScreenSize = (double)a - 60;

			if (newScreenSize <= 0)
				return 0;
			else
				return newScreenSize;
		}

		public object ConvertBack(object a, Type e, object s, CultureInfo v) {
			return null;
		}
	}
}
