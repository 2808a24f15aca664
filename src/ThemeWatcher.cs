/*
 * Keeps track of the app's light or dark theme and merges the matching resource dictionary.
 * StartWatching resolves the theme once, then listens for WMI changes to the current user's
 * AppsUseLightTheme value and for SystemParameters static property changes. Each event restarts an
 * 800 ms timer, so a burst of events collapses into one refresh, and the tick recomputes the
 * theme, merges the dictionary and raises ViewChanged. A theme stored on the user overrides the
 * Windows setting, and the static CurrentSystemTheme is shared by all instances.
 */
#region

using System;
using System.ComponentModel;
using System.Management;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using App.Views;
using valtara.Core.Helper;
// WPF has a ThemeMode of its own in System.Windows.
using ThemeMode = App.Views.ThemeMode;

#endregion

public sealed partial class ThemeWatcher
{
    /// <summary>
    /// Static, so every instance reads and writes the same theme.
    /// </summary>
    private static ThemeMode CurrentSystemTheme;

    /// <summary>
    /// Starts true before StartWatching runs and turns false only when StartWatching fails.
    /// </summary>
    public bool Watching = true;

    /// <summary>
    /// Debounce timer, disabled until the first event.
    /// </summary>
    private DispatcherTimer _dispatcherSystemEvent = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 800), IsEnabled = false };

    public ThemeMode GetCurrentTheme()
    {
        return CurrentSystemTheme;
    }

    public void SetCurrentTheme(ThemeMode theme)
    {
        CurrentSystemTheme = theme;
    }

    public void StartWatching()
    {
        var windowsIdentity = WindowsIdentity.GetCurrent();
        // Watches HKEY_USERS under the user's SID; each backslash is doubled because WQL string
        // literals escape it.
        var queryString = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_USERS' AND KeyPath = '{0}\\{1}' AND ValueName = '{2}'", windowsIdentity.User.Value, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize".Replace(@"\", @"\\"), "AppsUseLightTheme");

        try
        {
            // Inside the try, so a failure while reading the user or merging also ends in None and
            // Watching false.
            GetAppTheme();

            var regWatcher = new ManagementEventWatcher(queryString);

            regWatcher.EventArrived += new EventArrivedEventHandler(WindowEvent_EventArrived);
            SystemParameters.StaticPropertyChanged += new PropertyChangedEventHandler(SystemParameterStaticPropertyChanged);
            regWatcher.Start();

            Watching = true;
        }
        catch (Exception)
        {
            CurrentSystemTheme = ThemeMode.None;
            Watching = false;
        }

        // Attached after the try so ticks work even when watching failed; calling StartWatching
        // twice attaches the handler twice.
        _dispatcherSystemEvent.Tick += DispatcherSystemEventTick;
    }

    /// <summary>
    /// Dark merges the dark colours (the common dictionary); every other mode, including HighContrast
    /// and None, merges the light ones (the default dictionary).
    /// </summary>
    private void RaiseThemeSystemEvent(ThemeMode file)
    {
        if (file == ThemeMode.Dark)
        {
            ResourceDictionaryLoader.MergeCommonDictionary();
            return;
        }

        ResourceDictionaryLoader.MergeDefaultDictionary();
    }

    void SystemParameterStaticPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        ScheduleRefresh();
    }

    void WindowEvent_EventArrived(object? sender, EventArrivedEventArgs e)
    {
        ScheduleRefresh();
    }

    public void ScheduleRefresh()
    {
        // Stop then Start restarts the interval: with events 300 ms apart the tick keeps moving
        // back and fires 800 ms after the last one.
        _dispatcherSystemEvent.IsEnabled = true;
        _dispatcherSystemEvent.Stop();
        _dispatcherSystemEvent.Start();
    }

    private void DispatcherSystemEventTick(object? sender, EventArgs e)
    {
        // Disabling the timer makes it fire once per burst.
        _dispatcherSystemEvent.IsEnabled = false;

        GetAppTheme();

        var systemThemeEvent = new ThemeChangedEventArgs();
        systemThemeEvent.SetSystemTheme(CurrentSystemTheme);

        MainApplication.ViewChanged?.Invoke(this, systemThemeEvent);
    }

    private void GetAppTheme()
    {
        var user = ServiceRegistry.GetHostProvider().GetCurrentUser();

        // DefaultTheme maps to Dark and LightTheme to Light; any other value follows the Windows
        // registry.
        if (user.SystemTheme == Constants.DefaultTheme)
        {
            CurrentSystemTheme = ThemeMode.Dark;
        }
        else if (user.SystemTheme == Constants.LightTheme)
        {
            CurrentSystemTheme = ThemeMode.Light;
        }
        else
        {
            CurrentSystemTheme = ReadThemeFromRegistry();
        }

        // Merges on every resolution, including the first one in StartWatching.
        RaiseThemeSystemEvent(CurrentSystemTheme);
    }

    public ThemeMode ReadThemeFromRegistry()
    {
        // Default is use light mode when cant get windows theme
        ThemeMode system_theme = ThemeMode.Light;

        try
        {
            const string regKeyAppsUseLightTheme = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Themes\Personalize";
            const string regValueAppsUseLightTheme = "AppsUseLightTheme";
            using (var themeKey = Registry.CurrentUser.OpenSubKey(regKeyAppsUseLightTheme))
            {
                // A missing key or missing value both fall back to Light.
                var value = themeKey?.GetValue(regValueAppsUseLightTheme);
                if (value == null)
                {
                    return ThemeMode.Light;
                }

                // Assumes a DWORD; any other type throws InvalidCastException, and the catch then
                // returns Light.
                var useLightTheme = (int)value;

                if (SystemParameters.HighContrast)
                {
                    system_theme = ThemeMode.HighContrast;
                }

                // 0 gives Dark and any positive value gives Light.
                system_theme = useLightTheme > 0 ? ThemeMode.Light : ThemeMode.Dark;
            }

            return system_theme;
        }
        catch (Exception)
        {
            return system_theme;
        }
    }

    public sealed partial class ThemeChangedEventArgs
    {
        /// <summary>
        /// Carries the resolved theme to ViewChanged handlers.
        /// </summary>
        private ThemeMode _theme;

        public ThemeMode GetSystemTheme() => _theme;

        public void SetSystemTheme(ThemeMode theme) => _theme = theme;
    }
}
