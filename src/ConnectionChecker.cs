/*
 * Reports whether Windows currently sees an internet connection by asking wininet, discarding the
 * connection flags it also returns.
 */
using System.Net.Http;

public sealed class ConnectionChecker
{
    [System.Runtime.InteropServices.DllImport("wininet.dll")]
    private static extern bool InternetGetConnectedState(out int description, int reservedValue);

    public static bool IsConnected()
    {
        return InternetGetConnectedState(out _, 0);
    }
}
