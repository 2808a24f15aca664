using System;
using System.Threading.Tasks;

/// <summary>
/// Checks the program makes before it signs a request or offers the store.
/// </summary>
internal static class AppUtilities
{
    /// <summary>
    /// A session exists while a user is signed in with an access token.
    /// </summary>
    public static Task<bool> CheckSessionAsync()
    {
        return Task.FromResult(!string.IsNullOrEmpty(ServiceRegistry.GetHostProvider().GetAccessToken()));
    }

    /// <summary>
    /// The device id that signs requests: the given one, else the id this device registered.
    /// </summary>
    public static string CallRemote(string deviceId)
    {
        return deviceId ?? DeviceIdentity.GetInstance().GetStoredIdentifier();
    }

    /// <summary>
    /// True unless the server has named a newer Windows version than this one.
    /// </summary>
    public static bool IsUpToDate()
    {
        string latest = ConfigProvider.GetInstance().GetWinLatestAppVersion();
        if (string.IsNullOrEmpty(latest) || !Version.TryParse(latest, out Version latestVersion))
        {
            return true;
        }
        return new Version(AppPaths.AppVersion) >= latestVersion;
    }
}
