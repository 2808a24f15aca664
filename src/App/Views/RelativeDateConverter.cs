/*
 * Turns a date string and a second bound value into a short relative label, or into an empty
 * string when either input is null or the date is empty; the conversion is one-way.
 */
using System;
using System.Windows.Data;

namespace App.Views
{
    public sealed class RelativeDateConverter : IMultiValueConverter
    {
        public RelativeDateConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            string convertedString;
            string userRead;
            var date = (string)values[0];
            var param = (string)values[1];

            if (param == null)
            {
                return string.Empty;
            }

            if (date == null || date.IsEmpty())
            {
                return string.Empty;
            }

            convertedString = date.Trim();

            // A date whose length is not 19 is normalized: a 10-character date gets a fixed
            // suffix, and any other length is cut to its first 10 characters plus the same suffix.
            if (convertedString.Length != 19)
            {
                if (convertedString.Length == 10)
                {
                    convertedString += CallerCheck.GetText(1061144964);
                }
                else
                {
                    convertedString = convertedString.Substring(0, 10) + CallerCheck.GetText(1061144964);
                }
            }

            var dateTime = AppUtilities.ParseDateExact(convertedString, CallerCheck.GetText(1061145337));
            var now = Clock.GetNow();
            bool unAvailable;
            // Time left until the parsed date decides the label: over 30 days shows the original
            // text, 1 day or more shows whole days (2.7 becomes 2), 0 up to 1 gets its own label,
            // and past dates set unAvailable.
            var sub = dateTime - now;
            unAvailable = false;

            if (sub.TotalDays > 30)
            {
                userRead = date;
            }else if (sub.TotalDays >= 1)
            {
                userRead = ((int)sub.TotalDays).ToString() + CallerCheck.GetText(1061128087) + StringExtensions.Translate(CallerCheck.GetText(1061134657));
            }else if (sub.TotalDays >= 0)
            {
                userRead = StringExtensions.Translate(CallerCheck.GetText(1061140376));
            }
            else
            {
                userRead = StringExtensions.Translate(CallerCheck.GetText(1061135804));
                unAvailable = true;
            }

            // Unless the second value equals one specific text or the date has passed, the label
            // is replaced by a fixed text.
            if (!(param == CallerCheck.GetText(1061097910) || unAvailable))
            {
                userRead = CallerCheck.GetText(1061097719);
            }

            return userRead;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo cultureInfo)
        {
            throw new NotSupportedException();
        }
    }
}
