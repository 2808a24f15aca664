/// <summary>
/// Holds one lazily created instance per remote API client in static fields. Each getter builds its
/// client on the first call and returns that same object afterwards, so callers such as
/// AppVersionService and UserMfaService share clients. Most clients are built with
/// AppPaths.ServerHost; the notification client uses AppPaths.FeedbackHost, and the settings client
/// takes no argument. Getter names do not follow the returned types; for example, GetPkApi returns
/// the SchemaMigrator. GetInstance also lazily creates a ServiceLocator, although every getter is
/// static and needs no instance.
/// </summary>
internal sealed class ServiceLocator
{
	private static ServiceLocator instance;

	private static SchemaMigrator schemaMigrator;

	private static IUserService userService;

	private static IMyBookService myBookService;

	private static ICollectionService collectionService;

	private static ICommentService commentService;

	private static IStoreService storeService;

	private static IConsentService consentService;

	private static INotificationService notificationService;

	private static ITokenProvider tokenProvider;

	public ServiceLocator()
	{
	}

	public static ServiceLocator GetInstance()
	{
		if (instance == null)
		{
			instance = new ServiceLocator();
		}
		return instance;
	}

	public static SchemaMigrator GetPkApi()
	{
		if (schemaMigrator == null)
		{
			schemaMigrator = new SchemaMigrator();
		}
		return schemaMigrator;
	}

	public static IUserService GetUserApi()
	{
		if (userService == null)
		{
			userService = new UserApiClient(AppPaths.ServerHost);
		}
		return userService;
	}

	public static IMyBookService GetConfigApi()
	{
		if (myBookService == null)
		{
			myBookService = new MyBookServiceClient(AppPaths.ServerHost);
		}
		return myBookService;
	}

	public static ICollectionService GetLicenseApi()
	{
		if (collectionService == null)
		{
			collectionService = new CollectionSyncClient(AppPaths.ServerHost);
		}
		return collectionService;
	}

	public static ICommentService GetSessionApi()
	{
		if (commentService == null)
		{
			commentService = new CommentClient(AppPaths.ServerHost);
		}
		return commentService;
	}

	public static IStoreService GetStoreApi()
	{
		if (storeService == null)
		{
			storeService = new AutoUpdateClient(AppPaths.ServerHost);
		}
		return storeService;
	}

	public static IConsentService GetProfileApi()
	{
		if (consentService == null)
		{
			consentService = new ConsentService(AppPaths.ServerHost);
		}
		return consentService;
	}

	public static INotificationService GetDeviceApi()
	{
		if (notificationService == null)
		{
			notificationService = new NotificationStatusService(AppPaths.FeedbackHost);
		}
		return notificationService;
	}

	public static ITokenProvider GetSettingsApi()
	{
		if (tokenProvider == null)
		{
			tokenProvider = new SettingsApiClient();
		}
		return tokenProvider;
	}
}
