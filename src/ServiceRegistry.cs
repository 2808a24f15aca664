/// <summary>
/// Lazily creates one business-layer service object per interface, caches it in a static field, and
/// returns that same object on every later call to its getter. Seven of the fields are public, so
/// outside code can read or replace them directly. A getter builds a new object only when its field
/// is null, so an assigned replacement is returned as is, and resetting a field to null makes the
/// next call build a fresh object. The other four fields are private and reachable only through
/// their getters. Names do not match the created types; for example, GetFileStore builds a
/// LatestVersionClient.
/// </summary>
internal sealed class ServiceRegistry
{
	private static IAsyncOperations hostProvider;

	private static IBookRepository accountProvider;

	private static ITextHandler languageManager;

	public static BookPathResolver sessionCache;

	public static ICloudService dialogService;

	public static ICollectionStore networkClient;

	public static IAccountCommand timerService;

	public static IAppUpdateChecker fileStore;

	public static IConsentQuery clipboardService;

	public static IPageCounter printService;

	private static IEventSubscriber updateService;

	public ServiceRegistry()
	{
	}

	public static IAsyncOperations GetHostProvider()
	{
		if (hostProvider == null)
		{
			hostProvider = new AuthService();
		}
		return hostProvider;
	}

	public static IBookRepository GetAccountProvider()
	{
		if (accountProvider == null)
		{
			accountProvider = new BookService();
		}
		return accountProvider;
	}

	public static ITextHandler GetLanguageManager()
	{
		if (languageManager == null)
		{
			languageManager = new valtara.Business.LocalizedString.LanguageManager();
		}
		return languageManager;
	}

	public static BookPathResolver GetSessionCache()
	{
		if (sessionCache == null)
		{
			sessionCache = new BookDownloader();
		}
		return sessionCache;
	}

	public static ICloudService GetDialogService()
	{
		if (dialogService == null)
		{
			dialogService = new CloudClient();
		}
		return dialogService;
	}

	public static ICollectionStore GetNetworkClient()
	{
		if (networkClient == null)
		{
			networkClient = new CollectionSyncService2();
		}
		return networkClient;
	}

	public static IAccountCommand GetTimerService()
	{
		if (timerService == null)
		{
			timerService = new RemoteCallClient();
		}
		return timerService;
	}

	public static IAppUpdateChecker GetFileStore()
	{
		if (fileStore == null)
		{
			fileStore = new LatestVersionClient();
		}
		return fileStore;
	}

	public static IConsentQuery GetClipboardService()
	{
		if (clipboardService == null)
		{
			clipboardService = new ConsentService2();
		}
		return clipboardService;
	}

	public static IPageCounter GetPrintService()
	{
		if (printService == null)
		{
			printService = new UserCountService();
		}
		return printService;
	}

	public static IEventSubscriber GetUpdateService()
	{
		if (updateService == null)
		{
			updateService = new NewsBubbleManager();
		}
		return updateService;
	}
}
