/// <summary>
/// Text helpers for stored values: UTF-8 text to and from Base64.
/// </summary>
internal static class TextCrypto
{
    public static string ToBase64(string text)
    {
        return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
    }

    public static string FromBase64(string text)
    {
        return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(text));
    }
}
