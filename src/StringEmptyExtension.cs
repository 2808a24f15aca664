/// <summary>
/// The IsEmpty() test the program calls on strings: true for null or "".
/// </summary>
public static class StringEmptyExtension
{
    public static bool IsEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }
}
