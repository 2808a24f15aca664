using System;
using App.Views;

/// <summary>
/// Reading themes from their saved names and menu headers, styles by key, and whether the app runs
/// in the dark Windows theme.
/// </summary>
internal static class ThemeHelper
{
    /// <summary>
    /// The theme saved under its enum name; anything else is the normal theme.
    /// </summary>
    public static ReadingTheme ParseThemeInvariant(string name)
    {
        return Enum.TryParse(name, out ReadingTheme theme) ? theme : ReadingTheme.normal;
    }

    /// <summary>
    /// The theme whose translated name is the menu header (the theme menu shows translated names).
    /// </summary>
    public static ReadingTheme ParseThemeLocalized(string header)
    {
        foreach (ReadingTheme theme in Enum.GetValues<ReadingTheme>())
        {
            if (StringExtensions.Translate(theme.ToString()) == header)
            {
                return theme;
            }
        }
        return ParseThemeInvariant(header);
    }

    public static System.Windows.Style FindStyle(object key)
    {
        return System.Windows.Application.Current.TryFindResource(key) as System.Windows.Style;
    }

    public static bool IsDarkTheme()
    {
        return new ThemeWatcher().GetCurrentTheme() == ThemeMode.Dark;
    }
}
