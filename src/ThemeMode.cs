namespace App.Views
{
    /// <summary>
    /// The colour theme read from Windows or chosen by the user (ThemeWatcher, MainApplication).
    /// </summary>
    public enum ThemeMode
    {
        None,
        Normal,
        Light,
        Dark,
        HighContrast
    }
}
