/*
 * Binding converter that turns an HTML string into plain text with the Windows HtmlUtilities API,
 * in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Views
{
    /// <summary>
    /// Convierte HTML en texto plano.
    /// </summary>
    public sealed class HtmlToTextConverter : IValueConverter
    {
        #region Constructor

        public HtmlToTextConverter()
        {
        }

        #endregion Constructor

        #region Miembros públicos

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            return Windows.Data.Html.HtmlUtilities.ConvertToText((string)value);
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Reverse conversion is not supported and always yields null.
            return null;
        }

        #endregion Miembros públicos
    }
}
