using System;

/// <summary>
/// The local time as the app uses it: a date, or seconds since 1970 for signing.
/// </summary>
internal static class Clock
{
    private static long serverOffset;

    /// <summary>
    /// Seconds since 1970 on the server's clock, once the server has told its time.
    /// </summary>
    public static int CurrentTime()
    {
        return (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + serverOffset);
    }

    public static void SetServerTime(long serverTime)
    {
        serverOffset = serverTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static string GetUnixTime()
    {
        return CurrentTime().ToString();
    }

    public static DateTime GetNow()
    {
        return DateTime.Now;
    }
}
