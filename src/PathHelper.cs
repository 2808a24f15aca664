/// <summary>
/// Path helpers for the book folder.
/// </summary>
internal static class PathHelper
{
    /// <summary>
    /// The folder without a trailing separator; callers append the separator and the next part.
    /// </summary>
    public static string TrimSeparator(string path)
    {
        return path.TrimEnd('\\', '/');
    }
}
