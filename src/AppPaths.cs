/*
 * Gathers the application's folder names, server addresses and local paths as static strings, most
 * of them decoded through CallerCheck.anw when the type initializes. The build flags pick one of
 * two decoded values for each host, and the server roots are built by appending suffixes to
 * RootFolder. Local paths hang off the local application data folder through GetAppRoot.
 * GetDatabaseFolder prefers the book folder from ConfigProvider and falls back to a path under the
 * app root.
 */
using System;
using System.Linq;
using System.Reflection;

internal sealed class AppPaths {
	/// <summary>
	/// Static initializers run in textual order, so this flag is already set when the host fields
	/// below read it. The choice is made once, and assigning the flag later does not change those
	/// fields.
	/// </summary>
	public static bool IsDebugBuild = false;

	public static bool IsStableBuild = true;

	public static string AppVersion = GetAssemblyVersion();

	public static string BaseFolderName = CallerCheck.anw(1061118805);

	public static string LogFolderName = CallerCheck.anw(1061118608);

	public static string ServerHost = IsDebugBuild ? CallerCheck.anw(1061118493) : CallerCheck.anw(1061118672);

	public static string RootFolder = IsDebugBuild ? CallerCheck.anw(1061118567) : CallerCheck.anw(1061118535);

	/// <summary>
	/// Depends on RootFolder being initialized above; placed before it, RootFolder would still be
	/// null and only the suffix would remain. Parts are joined by plain concatenation, with no
	/// separator added.
	/// </summary>
	public static string ServerApiRoot = RootFolder + CallerCheck.anw(1061118339);

	public static string ServerDataRoot = RootFolder + CallerCheck.anw(1061118396);

	public static string ServerImageRoot = RootFolder + CallerCheck.anw(1061118407);

	public static string ServerUpdateRoot = RootFolder + CallerCheck.anw(1061118443);

	public static string ServerSupportRoot = RootFolder + CallerCheck.anw(1061118271);

	public static string AppDataRoot = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + CallerCheck.anw(1061118276);

	public static string ServerLoginHost = IsDebugBuild ? CallerCheck.anw(1061118108) : CallerCheck.anw(1061118281);

	public static string LocalDbName = CallerCheck.anw(1061118124);

	public static string SettingsFileName = CallerCheck.anw(1061118203);

	public static string LogFileName = CallerCheck.anw(1061118007);

	public static string ErrorLogFileName = CallerCheck.anw(1061118020);

	public static string CacheFolderName = CallerCheck.anw(1061119898);

	public static string ImageFolderName = CallerCheck.anw(1061119967);

	public static string ThumbnailFolderName = CallerCheck.anw(1061119761);

	public static string PageFolderName = CallerCheck.anw(1061119828);

	public static string UpdateHost = IsDebugBuild ? CallerCheck.anw(1061119659) : CallerCheck.anw(1061119855);

	public static string ReleaseHost = IsDebugBuild ? CallerCheck.anw(1061119605) : CallerCheck.anw(1061119499);

	public static string reservedPath = string.Empty;

	public static string SupportHost = IsDebugBuild ? CallerCheck.anw(1061119435) : CallerCheck.anw(1061119443);

	public static string FeedbackHost = IsDebugBuild ? CallerCheck.anw(1061119290) : CallerCheck.anw(1061119468);

	public static string databaseFolderCache = string.Empty;

	public static int GetSchemaVersion() {
		return 1;
	}

	public static string GetAppRoot() {
		return GetLocalAppDataFolder() + CallerCheck.anw(1061119308);
	}

	public static string GetDataPath() {
		return GetAppRoot() + CallerCheck.anw(1061119352);
	}

	public static string GetLocalAppDataFolder() {
		return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
	}

	public static string GetFallbackPath() {
		return GetAppRoot() + CallerCheck.anw(1061119336);
	}

	public static string GetDatabaseFolder() {
		// Null and empty are treated alike. While the cache is unset, each call asks
		// ConfigProvider again; once non-empty, the value is kept unless this public field is
		// cleared.
		if (databaseFolderCache == string.Empty || databaseFolderCache == null) {
			databaseFolderCache = ConfigProvider.GetInstance().GetBookFolderPath();
		}

		if (databaseFolderCache == string.Empty || databaseFolderCache == null) {
			// The fallback is returned but not cached, so the next call consults ConfigProvider
			// again.
			return GetFallbackPath();
		}

		return databaseFolderCache;
	}

	public static string GetEncodedDatabasePath() {
		return PathHelper.TrimSeparator(GetDatabaseFolder());
	}

	public static string GetCachePath() {
		return GetAppRoot() + CallerCheck.anw(1061119131);
	}

	public static string GetTempPath() {
		return GetAppRoot() + CallerCheck.anw(1061119154);
	}

	public static string GetAssemblyVersion() {
		return Assembly.GetExecutingAssembly().GetName().Version.ToString();
	}

	public static string GetAssemblyDescription() {
		// Yields an empty string rather than null when the assembly has no description attribute.
		return Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), inherit: false)
			.OfType<AssemblyDescriptionAttribute>().FirstOrDefault()
			?.Description ?? string.Empty;
	}
}
