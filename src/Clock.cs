using System;

/// <summary>
/// The local time as the app uses it: a date, or seconds since 1970 for signing.
/// </summary>
internal static class Clock
{
    public static int CurrentTime()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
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
