using System;
using System.IO;

/// <summary>
/// Appends an error that was caught and not shown to the error log in the app's log folder.
/// </summary>
internal static class LocalReport
{
    public static void startErrorLogReport(Exception exception)
    {
        try
        {
            string folder = Path.Combine(AppPaths.GetAppRoot(), AppPaths.LogFolderName);
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, AppPaths.ErrorLogFileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + exception + Environment.NewLine);
        }
        catch (Exception)
        {
        }
    }
}
