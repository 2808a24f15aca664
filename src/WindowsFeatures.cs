using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Both flags are computed once in the static constructor; Environment.OSVersion is not read again,
/// so they hold for the whole process.
/// </summary>
internal static class WindowsFeatures {
    private static readonly bool s_isWindows;
    private static readonly bool s_isInteractive;

    static WindowsFeatures() {
        var os = Environment.OSVersion;
        s_isWindows = (os.Platform == PlatformID.Win32NT) && (os.Version >= new Version(6, 0));

        // Try get session info only if the platform is Windows NT 6.0 or later.
        if (IsVistaOrLater()) {
            try {
                // Reading the session id can throw; any failure leaves the session feature off
                // rather than breaking type initialization.
                s_isInteractive = IsWindows(os);
            } catch {
                s_isInteractive = false;
            }
        }
    }

    /// <summary>Gets whether the OS is Windows NT 6.0 (Vista) or later.</summary>
    public static bool IsVistaOrLater() => s_isWindows;

    /// <summary>
    /// Gets whether the process runs on Windows Vista or later and, before Windows 8, outside session 0.
    /// Always false on other platforms.
    /// </summary>
    public static bool CanUseSessionFeature() => s_isInteractive;

    /// <summary>
    /// Returns false when running in session 0 on a Windows NT version older than 6.2.9200.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsWindows(OperatingSystem os) {
        // Session 0 only disqualifies before build 6.2.9200; from that version on the check passes
        // regardless of session.
        if ((os.Platform == PlatformID.Win32NT) && (os.Version < new Version(6, 2, 9200)) && System.Diagnostics.Process.GetCurrentProcess().SessionId == 0) {
            return false;
        }

        return true;
    }
}
