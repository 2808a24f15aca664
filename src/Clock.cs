/// <summary>
/// Time stamps as the server and the local rows hold them.
/// </summary>
internal static class Clock
{
    /// <summary>
    /// The current time in whole seconds since 1970-01-01 UTC, as text.
    /// </summary>
    public static string GetUnixTime()
    {
        return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
    }
}
