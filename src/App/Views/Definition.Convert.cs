/*
 * Holds small WPF converters for bindings, all of them one-way: ConvertBack returns null or, for
 * the multi-value converter, throws NotSupportedException. Several converters cast their input
 * directly, so a null value or a value of another type makes Convert throw instead of falling
 * back.
 */
namespace App.Views
{
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
public sealed class IsZeroConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        object result;
        // Unboxes the value, so it must be a boxed int: 0 gives true, 5 or -1 give false, and a
        // boxed long or null throws.
        if ((int)value == 0)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
public sealed class EmptyAndFlagVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        object obj = values[0];
        bool flag = (bool)values[1];
        // The result is Visible only when the first value is null and the flag is true, so a null
        // path with flag true shows and any set path hides. Hidden keeps the element's layout
        // space, unlike Collapsed.
        bool flag2 = obj == null && flag;
        object result;
        if (flag2)
        {
            result = Visibility.Visible;
        }
        else
        {
            result = Visibility.Hidden;
        }
        return result;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
public sealed class StatusTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Compares the text form of the value with two pairs of strings. Each pair maps to its own
        // result and anything else falls through to a third; a null value throws at ToString.
        string text = value.ToString();
        if (text == CallerCheck.GetString(1061140986) || text == CallerCheck.GetString(1061139370))
        {
            return CallerCheck.GetString(1061108640);
        }
        if (text == CallerCheck.GetString(1061140944) || text == CallerCheck.GetString(1061134636))
        {
            return CallerCheck.GetString(1061108689);
        }
        return CallerCheck.GetString(1061108674);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
public sealed class BoolToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Creates a new BitmapImage on each call from one of two URIs, chosen by the bool.
        return new System.Windows.Media.Imaging.BitmapImage(new Uri(((bool)value) ? CallerCheck.GetString(1061116850) : CallerCheck.GetString(1061110911), UriKind.RelativeOrAbsolute));
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
public sealed class InverseBoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return ((bool)value) ? Visibility.Collapsed : Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
public sealed class NullToDoubleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // A non-null value gives 0. A null value gives the parameter parsed with invariant
        // culture, so a parameter of "24.5" yields 24.5, and a missing or unparsable parameter
        // yields 0.
        bool flag = value != null;
        double result;
        if (flag)
        {
            result = 0.0;
        }
        else
        {
            double num = 0.0;
            bool flag2 = parameter != null && double.TryParse(parameter.ToString(), global::System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out num);
            if (flag2)
            {
                result = num;
            }
            else
            {
                result = 0.0;
            }
        }
        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
public sealed class ZeroValueConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Returns a boxed int 0 for any input.
        return 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
public sealed class ProgressBoundsConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Removes one string from the text and parses the rest with the current culture, not the
        // culture argument. Values of 1 or less and values between 1 and 99 give the same result;
        // only 99 or more gives the other, so "0" and "50" match while "99.5" differs.
        double progress = double.Parse(((string)value).Replace(CallerCheck.GetString(1061127965), string.Empty));
        bool flag = progress <= 1.0;
        string result;
        if (flag)
        {
            result = CallerCheck.GetString(1061097742);
        }
        else
        {
            bool flag2 = progress >= 99.0;
            if (flag2)
            {
                result = CallerCheck.GetString(1061097776);
            }
            else
            {
                result = CallerCheck.GetString(1061097742);
            }
        }
        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
}
