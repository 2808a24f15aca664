/// <summary>
/// Extension methods that pass a string to the language manager for formatting or for trimming
/// back.
/// </summary>
public static class StringExtensions
{
    public static string Translate(this string a)
    {
        return ServiceRegistry.GetLanguageManager().FormatText(a);
    }

    public static string TranslateBack(this string a)
    {
        return ServiceRegistry.GetLanguageManager().TrimText(a);
    }
}
