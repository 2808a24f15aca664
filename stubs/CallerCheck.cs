// Stand-in for the obfuscator's string decoder (CallerCheck.anw / GetString / GetText).
// The real decoder and its encrypted string table are not part of the source: this stand-in decodes
// nothing and returns the id's own decimal text, the same for all three names.
internal static class CallerCheck
{
    public static string anw(int id)
    {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string GetString(int id)
    {
        return anw(id);
    }

    public static string GetText(int id)
    {
        return anw(id);
    }
}
