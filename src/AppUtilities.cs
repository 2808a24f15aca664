using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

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

    public static bool IsVersionAbove(string version)
    {
        return Version.TryParse(version, out Version other) && other > new Version(AppPaths.AppVersion);
    }

    public static bool Is64Bit()
    {
        return Environment.Is64BitOperatingSystem;
    }

    public static bool IsWebView2Installed()
    {
        try
        {
            return !string.IsNullOrEmpty(Microsoft.Web.WebView2.Core.CoreWebView2Environment.GetAvailableBrowserVersionString());
        }
        catch (Exception)
        {
            return false;
        }
    }

    [DllImport("user32.dll")]
    private static extern bool SetWindowDisplayAffinity(IntPtr hWnd, uint affinity);

    /// <summary>
    /// Keeps the window's content out of screen captures while protection is on.
    /// </summary>
    public static void SetWindowProtection(bool enabled, Window window)
    {
        if (window != null)
        {
            SetWindowDisplayAffinity(new WindowInteropHelper(window).Handle, enabled ? 1u : 0u);
        }
    }

    /// <summary>
    /// Checks the menu item whose header is the current choice and unchecks the others.
    /// </summary>
    public static void ApplyIconForHeader(MenuItem item, string currentHeader)
    {
        item.IsCheckable = true;
        item.IsChecked = Equals(item.Header, currentHeader);
    }

    public static void ApplyDefaultIcon(MenuItem item)
    {
        item.IsCheckable = true;
        item.IsChecked = true;
    }

    public static void CopyDirectory(DirectoryInfo source, DirectoryInfo target)
    {
        Directory.CreateDirectory(target.FullName);
        foreach (FileInfo file in source.GetFiles())
        {
            file.CopyTo(Path.Combine(target.FullName, file.Name), true);
        }
        foreach (DirectoryInfo directory in source.GetDirectories())
        {
            CopyDirectory(directory, new DirectoryInfo(Path.Combine(target.FullName, directory.Name)));
        }
    }

    /// <summary>
    /// Moves the books to the chosen folder: copies what the current folder holds, then makes the
    /// chosen folder the book folder.
    /// </summary>
    public static void ApplyFolderSelection(string folder, string currentFolder)
    {
        if (Directory.Exists(currentFolder))
        {
            CopyDirectory(new DirectoryInfo(currentFolder), new DirectoryInfo(folder));
        }
        ConfigProvider.GetInstance().SetBookFolderPath(folder);
        AppPaths.databaseFolderCache = folder;
    }

    public static int CompareDates(DateTime first, DateTime second)
    {
        return DateTime.Compare(first, second);
    }

    /// <summary>
    /// The date in the given format, or DateTime.MinValue when the text isn't one.
    /// </summary>
    public static DateTime ParseDateExact(string text, string format)
    {
        return DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ? date : DateTime.MinValue;
    }

    public static string FormatDate(DateTime date, string format)
    {
        return date.ToString(format, CultureInfo.InvariantCulture);
    }

    public static int ParseIntOrZero(string text)
    {
        return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;
    }

    public static double ParseDoubleOrZero(string text)
    {
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
    }

    public static int ToInt32OrMinusOne(string text)
    {
        return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : -1;
    }

    /// <summary>
    /// A flag as the server writes it: "1" or "true" is set, anything else is not; null when absent.
    /// </summary>
    public static bool? IsMeaningful(string text)
    {
        if (text == null)
        {
            return null;
        }
        return text == "1" || string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The server's clock (seconds since 1970) becomes the time the signing stamps use.
    /// </summary>
    public static Task DelayForNumberAsync(string serverTimeStamp)
    {
        if (long.TryParse(serverTimeStamp, out long serverTime))
        {
            Clock.SetServerTime(serverTime);
        }
        return Task.CompletedTask;
    }

    public static double GetDpiScaleX()
    {
        return Application.Current?.MainWindow == null ? 1.0 : VisualTreeHelper.GetDpi(Application.Current.MainWindow).DpiScaleX;
    }

    public static double GetDpiScaleY()
    {
        return Application.Current?.MainWindow == null ? 1.0 : VisualTreeHelper.GetDpi(Application.Current.MainWindow).DpiScaleY;
    }

    /// <summary>
    /// Rounds a length so that it covers whole device pixels (an even number of them when it is
    /// split into two pages).
    /// </summary>
    public static double RoundToGrid(double length, double dpiScale, bool even)
    {
        double pixels = Math.Round(length * dpiScale);
        if (even && pixels % 2 != 0)
        {
            pixels -= 1;
        }
        return pixels / dpiScale;
    }

    public static void ScaleToPixels(double width, double height, out int pixelWidth, out int pixelHeight)
    {
        pixelWidth = (int)Math.Round(width * GetDpiScaleX());
        pixelHeight = (int)Math.Round(height * GetDpiScaleY());
    }
}
