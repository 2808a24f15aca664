namespace valtara.Core.Helper
{
    /// <summary>
    /// The theme keys that the settings page stores in the user's SystemTheme: the default (dark) and the
    /// light one; any other value ("5EF65CD2", offered while the Windows theme can be watched) follows Windows.
    /// </summary>
    internal static class Constants
    {
        public static string DefaultTheme = "72336677";
        public static string LightTheme = "1AD50396";
    }
}
