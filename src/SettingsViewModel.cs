/*
 * Builds the lists behind a settings screen from the current user held by the host provider and
 * joins them into one CompositeCollection for a WPF list. The constructor reads user values into
 * nine observable collections once. After that, only RefreshUserProfile and the asynchronous
 * storage-size update change items, so later changes to the user are not shown. Some entries exist
 * only when AppUtilities.IsUpToDate returns true, so list lengths and positions vary between runs.
 * BuildCompositeItems places one-item section headers between the collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using App.Views;

internal sealed class SettingsViewModel
{
    /// <summary>
    /// Fetched once in the constructor and reused by RefreshUserProfile.
    /// </summary>
    private IAsyncOperations _hostProvider;
    private ObservableCollection<ConnectionItem> _accountItems;
    private ObservableCollection<UserProfileModel> _profileItems;
    private ObservableCollection<ConnectionItem> _optionalItems;
    private ObservableCollection<SwitchItemViewModel> _toggleItems;
    private ObservableCollection<NamedOption> _optionItems;
    private ObservableCollection<SwitchItemViewModel> _syncToggleItems;
    private ObservableCollection<ConnectionItem> _supportItems;
    private ObservableCollection<NamedOption> _appOptionItems;

    public SettingsViewModel()
    {
        _hostProvider = ServiceRegistry.GetHostProvider();

        // A single placeholder entry; RefreshUserProfile writes to index 0, so this collection
        // must keep at least one item.
        _profileItems = new ObservableCollection<UserProfileModel>() {
            new (string.Empty, string.Empty, string.Empty)
        };

        // GetCurrentUser is called again for each entry, so each flag reflects the user at the
        // moment that entry is built. Entries built with two arguments take ConnectionItem's
        // default for the third.
        _accountItems = new ObservableCollection<ConnectionItem>() {
            new (string.Empty, CallerCheck.GetString(1061139060)),
            new (CallerCheck.GetString(1061120299), CallerCheck.GetString(1061135038), _hostProvider.GetCurrentUser().IsMatchFacebook),
            new (CallerCheck.GetString(1061120367), CallerCheck.GetString(1061135096), _hostProvider.GetCurrentUser().IsMatchLine),
            new (CallerCheck.GetString(1061120167), CallerCheck.GetString(1061135007), _hostProvider.GetCurrentUser().IsMatchApple),
            new (CallerCheck.GetString(1061120254), CallerCheck.GetString(1061135066), _hostProvider.GetCurrentUser().IsMatchGoogle),
            new (string.Empty, CallerCheck.GetString(1061136205)),
            new (string.Empty, CallerCheck.GetString(1061135358)),
            new (string.Empty, CallerCheck.GetString(1061140399), _hostProvider.GetCurrentUser().Enable2FA),
            new (string.Empty, CallerCheck.GetString(1061141343))
        };

        _optionalItems = new ObservableCollection<ConnectionItem>();
        // IsUpToDate is evaluated on each of its three calls. When it returns true, the optional
        // list holds five entries (two, the fixed one, then two more); when it returns false, only
        // the fixed entry remains.
        if (AppUtilities.IsUpToDate())
        {
            _optionalItems.Add(new (string.Empty, CallerCheck.GetString(1061141074)));
            _optionalItems.Add(new (string.Empty, CallerCheck.GetString(1061140888)));
        }

        _optionalItems.Add(new (string.Empty, CallerCheck.GetString(1061141027)));

        if (AppUtilities.IsUpToDate())
        {
            _optionalItems.Add(new (string.Empty, CallerCheck.GetString(1061141067)));
            _optionalItems.Add(new (string.Empty, CallerCheck.GetString(1061145495)));
        }

        _toggleItems = new ObservableCollection<SwitchItemViewModel>() {
            new (CallerCheck.GetString(1061140163), _hostProvider.GetCurrentUser().IsVerticalScroll == 1),
            new (CallerCheck.GetString(1061139040), _hostProvider.GetCurrentUser().IsSyncReadingPage == 1),
            new (CallerCheck.GetString(1061142277), _hostProvider.GetCurrentUser().EnableReaderTransition == 1),
            new (CallerCheck.GetString(1061142464), _hostProvider.GetCurrentUser().EnableOriginalFont)
        };

        _optionItems = new ObservableCollection<NamedOption>() {
            new (CallerCheck.GetString(1061139194), string.Format(CallerCheck.GetString(1061137877), _hostProvider.GetCurrentUser().SortBookBy)),
            new (CallerCheck.GetString(1061138963), string.Format(CallerCheck.GetString(1061137877), LabelMapper.MapToCanonical(_hostProvider.GetCurrentUser().SortSeriesBy))),
            new (CallerCheck.GetString(1061142052), string.Format(CallerCheck.GetString(1061137877), ModeLabels.ToLabel(_hostProvider.GetCurrentUser().PreferredReadingFormat))),
            new (CallerCheck.GetString(1061114972), string.Format(CallerCheck.GetString(1061137877), StatusMapper.StatusToText(_hostProvider.GetCurrentUser().MarkAsFinishOption)))
        };

        _syncToggleItems = new ObservableCollection<SwitchItemViewModel>() {
            new (CallerCheck.GetString(1061138830), _hostProvider.GetCurrentUser().IsSyncAcrossDevice == 1)
        };

        _appOptionItems = new ObservableCollection<NamedOption>() {
            new (CallerCheck.GetString(1061145480), string.Format(CallerCheck.GetString(1061137877),
                _hostProvider.GetCurrentUser().LanguageMode == 0 ? CallerCheck.GetString(1061138749) : CallerCheck.GetString(1061135889))),
            new (CallerCheck.GetString(1061138982), AppPaths.GetDatabaseFolder()),
            new (CallerCheck.GetString(1061135705), CallerCheck.GetString(1061093814)),
            new (CallerCheck.GetString(1061138445), string.Format(CallerCheck.GetString(1061137877),
                _hostProvider.GetCurrentUser().SystemTheme == string.Empty ? CallerCheck.GetString(1061140103) : _hostProvider.GetCurrentUser().SystemTheme))
        };

        _supportItems = new ObservableCollection<ConnectionItem>() {
            new (string.Empty, CallerCheck.GetString(1061141913))
        };

        if (AppUtilities.IsUpToDate())
        {
            _supportItems.Add(new (string.Empty, CallerCheck.GetString(1061134882)));
        }

        // This method is async void, so the constructor returns before the size is known and
        // cannot observe whether it completes.
        UpdateStorageOptionAsync();
    }

    public ObservableCollection<ConnectionItem> GetAccountItems() => _accountItems;

    /// <summary>
    /// The setters are overloads picked by element type: SetAccountItems has four overloads and
    /// SetAppOptionItems three. For example, passing an ObservableCollection&lt;NamedOption&gt; to
    /// SetAccountItems replaces _optionItems, not _accountItems.
    /// </summary>
    public void SetAccountItems(ObservableCollection<ConnectionItem> value) => _accountItems = value;

    public ObservableCollection<UserProfileModel> GetProfileItems() => _profileItems;

    public void SetAccountItems(ObservableCollection<UserProfileModel> value) => _profileItems = value;

    public ObservableCollection<ConnectionItem> GetOptionalItems() => _optionalItems;

    /// <summary>
    /// This overload replaces _optionalItems.
    /// </summary>
    public void SetAppOptionItems(ObservableCollection<ConnectionItem> value) => _optionalItems = value;

    public ObservableCollection<SwitchItemViewModel> GetToggleItems() => _toggleItems;

    public void SetAccountItems(ObservableCollection<SwitchItemViewModel> value) => _toggleItems = value;

    public ObservableCollection<NamedOption> GetOptionItems() => _optionItems;

    public void SetAccountItems(ObservableCollection<NamedOption> value) => _optionItems = value;

    public ObservableCollection<SwitchItemViewModel> GetSyncToggleItems() => _syncToggleItems;

    /// <summary>
    /// This overload replaces _syncToggleItems.
    /// </summary>
    public void SetAppOptionItems(ObservableCollection<SwitchItemViewModel> value) => _syncToggleItems = value;

    public ObservableCollection<ConnectionItem> GetSupportItems() => _supportItems;

    public void SetSupportItems(ObservableCollection<ConnectionItem> value) => _supportItems = value;

    public ObservableCollection<NamedOption> GetAppOptionItems() => _appOptionItems;

    public void SetAppOptionItems(ObservableCollection<NamedOption> value) => _appOptionItems = value;

    /// <summary>
    /// Each path is joined by plain string concatenation, so any separator must already be part of
    /// one of the pieces.
    /// </summary>
    public string[] GetStoragePaths()
    {
        return new string[]
        {
            AppPaths.GetLocalAppDataFolder() + CallerCheck.GetString(1061120052),
            AppPaths.GetLocalAppDataFolder() + CallerCheck.GetString(1061120112)
        };
    }

    public async void UpdateStorageOptionAsync()
    {
        // Three paths in total: the two storage paths plus the encoded database path.
        var paths = new List<string>(GetStoragePaths()) { AppPaths.GetEncodedDatabasePath() };
        var size = await FileSizeHelper.GetTotalSizeAsync(paths.ToArray());

        foreach (NamedOption item in _appOptionItems)
        {
            // A row matches only when its Name equals the translated form of the key used to build
            // it. Every matching row receives the size; with no match the fixed text stays.
            if (item.Name == StringExtensions.Translate(CallerCheck.GetString(1061135705)))
            {
                item.Option = size;
            }
        }
    }

    public CompositeCollection BuildCompositeItems()
    {
        // Profile and account rows come first and have no section header.
        var CC = new CompositeCollection()
        {
            new CollectionContainer() { Collection = GetProfileItems() },
            new CollectionContainer() { Collection = GetAccountItems() }
        };

        var optional_section = new ObservableCollection<SectionViewModel>() {
            new (CallerCheck.GetString(1061141112))
        };

        CC.Add(new CollectionContainer() { Collection = optional_section });
        CC.Add(new CollectionContainer() { Collection = GetOptionalItems() });

        var toggle_section = new ObservableCollection<SectionViewModel>() {
            new (CallerCheck.GetString(1061142005))
        };

        CC.Add(new CollectionContainer() { Collection = toggle_section });
        CC.Add(new CollectionContainer() { Collection = GetToggleItems() });

        var option_section = new ObservableCollection<SectionViewModel>() {
            new (CallerCheck.GetString(1061140887))
        };

        CC.Add(new CollectionContainer() { Collection = option_section });
        CC.Add(new CollectionContainer() { Collection = GetOptionItems() });
        // Option and sync-toggle items share the option section header, just as app options and
        // support items share the app header below.
        CC.Add(new CollectionContainer() { Collection = GetSyncToggleItems() });

        var app_section = new ObservableCollection<SectionViewModel>() {
            new (CallerCheck.GetString(1061135511))
        };

        CC.Add(new CollectionContainer() { Collection = app_section });
        CC.Add(new CollectionContainer() { Collection = GetAppOptionItems() });
        CC.Add(new CollectionContainer() { Collection = GetSupportItems() });

        // The containers hold the collection instances current at this call, so a later Set call
        // replaces the field but not what this composite shows. Items added to those instances
        // still appear.
        return CC;
    }

    public void RefreshUserProfile()
    {
        var model = _hostProvider.GetCurrentUser();

        // Throws if the profile collection was replaced with an empty one.
        GetProfileItems()[0].DisplayName = model.DisplayName;
        GetProfileItems()[0].UserName = model.UserName;

        // The time value becomes part of the image path, so the path string changes with each new
        // time value even for the same user.
        string timestamp = Clock.GetUnixTime();
        string separator = CallerCheck.GetString(1061127153);

        // Path is PageFolderName, then UserID, then the format string filled with the timestamp as
        // {0} and the separator as {1}.
        GetProfileItems()[0].ImagePath = AppPaths.PageFolderName + model.UserID + string.Format(CallerCheck.GetString(1061104574), timestamp, separator);
    }
}
