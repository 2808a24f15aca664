/*
 * Holds the state for a library screen's side menu: the top-level menu entries, the signed-in
 * user's name and thumbnail path, and the user's tag collections under the second entry. The
 * constructor builds the menu, sets the store title and visibility, loads the user and then reads
 * collections. BuildMenuItems must run before ReloadCollections, ToggleEditMode or
 * AddCollectionAsync, since they all index Items[1]. IsEditing is shared state: ToggleEditMode
 * flips it, ReloadCollections copies it onto each new collection entry and clears it when no
 * collections exist. ApplyStoreVisibility rebuilds the menu when the app's update state no longer
 * matches the menu's length, and keeps the selected entry by title.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using valtara.Business.MyCloud.Model;
using valtara.Common;
using valtara.Common.Enum.SelectableOption;
using valtara.DataAccess.Database.CollectionDB;

internal sealed class BookStoreViewModel : NotifyingModel
{
    private string m_username;
    private string m_thumbnail;
    private string m_bookStoreTitle;
    private bool m_isHideBookStore;
    private ObservableCollection<FilterGroupItem> m_items;
    /// <summary>
    /// Public field, so changing it directly raises no change notification; only ToggleEditMode and
    /// ReloadCollections keep it in step with the collection entries.
    /// </summary>
    public bool IsEditing;

    /// <summary>
    /// The three services are fetched once per instance from ServiceRegistry, before the
    /// constructor body runs.
    /// </summary>
    private IAsyncOperations userManager = ServiceRegistry.GetHostProvider();
    private IBookRepository bookRepository = ServiceRegistry.GetAccountProvider();
    private ICollectionStore collectionDBManager = ServiceRegistry.GetNetworkClient();
    /// <summary>
    /// Starts as the all-tags filter and is overwritten by each ReloadCollections with the first
    /// collection's ID, or reset to the all-tags filter when there are none.
    /// </summary>
    public string SelectedCollectionId = COMMON_CONSTANTS.TAGS_FILTER_ALL;

    public BookStoreViewModel()
    {
        // Must come first: ReloadCollections reads Items[1], and Items is null until this runs.
        BuildMenuItems();
        BookStoreTitle = SearchOptions.EBOOK_STORE.Title();
        // The store is hidden exactly when AppUtilities.IsUpToDate returns false.
        IsHideBookStore = !AppUtilities.IsUpToDate();
        LoadUserInfo();
        ReloadCollections();
    }

    public string Username
    {
        get { return m_username; }
        set
        {
            if (m_username == value) return;
            m_username = value;
            RaisePropertyChanged(nameof(Username));
        }
    }
    public string Thumbnail
    {
        get { return m_thumbnail; }
        set
        {
            if (m_thumbnail == value) return;
            m_thumbnail = value;
            RaisePropertyChanged(nameof(Thumbnail));
        }
    }
    public string BookStoreTitle
    {
        get { return m_bookStoreTitle; }
        set
        {
            if (m_bookStoreTitle == value) return;
            m_bookStoreTitle = value;
            RaisePropertyChanged(nameof(BookStoreTitle));
        }
    }
    public bool IsHideBookStore
    {
        get
        {
            return m_isHideBookStore;
        }
        set
        {
            // Unlike the other setters, there is no equality check, so every assignment raises a
            // notification.
            m_isHideBookStore = value;
            RaisePropertyChanged(nameof(IsHideBookStore));
        }
    }
    public ObservableCollection<FilterGroupItem> Items
    {
        get { return m_items; }
        // No change notification here; ApplyStoreVisibility raises it itself after rebuilding.
        set { m_items = value; }
    }

    /// <summary>
    /// Returns true only when the menu was rebuilt, so callers can tell when Items was replaced.
    /// </summary>
    public bool ApplyStoreVisibility()
    {
        bool isAllowEbookDelivery = AppUtilities.IsUpToDate();
        IsHideBookStore = !isAllowEbookDelivery;
        // Parsed as (Items.Count > 4) != isAllowEbookDelivery. The full menu has 5 entries and the
        // short one 3, so for example 3 entries with delivery now allowed gives false != true and
        // the menu is rebuilt.
        if (Items.Count > 4 != isAllowEbookDelivery)
        {
            // Taken before the rebuild because BuildMenuItems replaces every entry and selects
            // Home.
            var selectedOption = Items.FirstOrDefault(item => true == item.Selected)?.Title;
            BuildMenuItems();
            foreach (FilterGroupItem item in Items)
                item.Selected = item.Title.Equals(selectedOption) ? true : false;
            // When the old selection is gone, such as Cart after switching to the 3-entry menu, no
            // title matches and Home at index 0 is selected.
            if (false == Items.Any(item => true == item.Selected))
                Items[0].Selected = true;
            RaisePropertyChanged(nameof(Items));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Both layouts put Home at index 0 and Tags at index 1; Cart and Notification, at 3 and 4,
    /// exist only when AppUtilities.IsUpToDate is true.
    /// </summary>
    public void BuildMenuItems()
    {
        if (AppUtilities.IsUpToDate())
        {
            var items = new List<FilterGroupItem>
            {
                new(true, SearchOptions.HOME.Title(), new List<CollectionItemViewModel>()),
                new(false, SearchOptions.TAGS.Title(), new List<CollectionItemViewModel>()),
                new(false, SearchOptions.EBOOK_STORE.Title(), new List<CollectionItemViewModel>()),
                new(false, SearchOptions.CART.Title(), new List<CollectionItemViewModel>()),
                new(false, SearchOptions.NOTIFICATION.Title(), new List<CollectionItemViewModel>()),
            };
            Items = new(items);
        }
        else
        {
            var items = new List<FilterGroupItem>
            {
                new(true, SearchOptions.HOME.Title(), new List<CollectionItemViewModel>()),
                new(false, SearchOptions.TAGS.Title(), new List<CollectionItemViewModel>()),
                new(false, SearchOptions.EBOOK_STORE.Title(), new List<CollectionItemViewModel>()),
            };
            Items = new(items);
        }  
    }

    public void LoadUserInfo()
    {
        Username = userManager.GetCurrentUser().UserName;
        var thumbUrlQueryKey = Clock.GetUnixTime();
        var thumbUrlQueryValue = CallerCheck.anw(1061127153);
        // The path is AppPaths.PageFolderName, then the user ID, then a suffix formatted from a
        // format string returned by CallerCheck.anw, the current Unix time and a second value from
        // CallerCheck.anw.
        Thumbnail = string.Concat(AppPaths.PageFolderName, userManager.GetCurrentUser().UserID, string.Format(CallerCheck.anw(1061104574), thumbUrlQueryKey, thumbUrlQueryValue));
    }

    public bool SelectMenuItem(FilterGroupItem selectedTarget)
    {
        // Selecting the entry that is already selected changes nothing and returns false.
        if (selectedTarget.Selected == true)
            return false;

        foreach (FilterGroupItem item in Items)
        {
            // Matches by Title, not by reference, so the argument may be a different object with
            // the same title.
            if (item.Title.Equals(selectedTarget.Title))
                item.Selected = true;
            else item.Selected = false;
        }
        return true;
    }

    /// <summary>
    /// ReloadCollections runs only after the filter update has finished.
    /// </summary>
    public async void SetCollectionFilter(string collectionID)
    {
        await collectionDBManager.UpdateCollectionFilterAsync(collectionID);
        ReloadCollections();
    }

    public async Task AddCollectionAsync(string collectionName)
    {
        await collectionDBManager.AddCollectionAsync(collectionName);
        ReloadCollections();
        // Notifies on the Tags entry.
        Items[1].RaisePropertyChanged(nameof(FilterGroupItem.FilterCollectionMenu));
    }

    public void ToggleEditMode()
    {
        IsEditing = !IsEditing;
        // The create button is disabled while editing and enabled again when editing ends.
        Items[1].IsEnabledCreateButton = !IsEditing;
        foreach (CollectionItemViewModel item in Items[1].FilterCollectionMenu)
        {
            if (null != item)
            {
                item.IsEditMode = IsEditing;
                // Raised once for each non-null entry, so a list of 3 entries raises the
                // notification 3 times.
                Items[1].RaisePropertyChanged(nameof(FilterGroupItem.FilterCollectionMenu));
            }
        }

        // 편집모드가 해제되는 경우 countPanel 에 수정된 태그 액수 반영한다.
        if (IsEditing == false)
            collectionDBManager.UpdateUserCollectionCountForEditMode();
    }

    public void SetNotificationCount(int newCount)
    {
        // 숫자가 0보다 큰 경우만 표시
        if (4 < Items.Count)
        {
            // Negative counts are stored as 0.
            if (newCount > 0)
                Items[4].NotificationCount = newCount;
            else
                Items[4].NotificationCount = 0;
        }
    }

    public async void ReloadCollections()
    {
        List<CollectionDBTable> collectionList = collectionDBManager.GetUserCollections();
        // Only null triggers a full sync; an empty list is taken as having no collections and is
        // not synced.
        if (null == collectionList)
        {
            await collectionDBManager.SyncAllUserCollectionAsync();
            collectionList = collectionDBManager.GetUserCollections() ?? new List<CollectionDBTable>();
        }

        List<CollectionItemViewModel> collectionMenu = new List<CollectionItemViewModel>();
        // A null result from the second read after sync is treated as an empty list.
        foreach (CollectionDBTable tag in collectionList)
        {
            CollectionItemViewModel item = new CollectionItemViewModel(tag, false);
            item.IsEditMode = IsEditing;
            collectionMenu.Add(item);
        }

        FilterGroupItem mypageSearchItem = Items[1];

        if (collectionMenu.Count > 0)
        {
            // The first collection becomes the selected filter whenever the list is not empty.
            collectionMenu[0].Selected = true;
            SelectedCollectionId = collectionMenu[0].Collection.CollectionID;

            //내태그 카테고리 관리/순서변경버튼 활성화
            mypageSearchItem.IsEnableManageButton = true;
        }
        else
        {
            SelectedCollectionId = COMMON_CONSTANTS.TAGS_FILTER_ALL;

            //내태그 카테고리가 없는 경우, 카테고리 관리/순서변경 버튼 비활성화 & 카테고리 생성 버튼 활성화
            mypageSearchItem.IsEnableManageButton = false;
            mypageSearchItem.IsEnabledCreateButton = true;

            //편집모드 종료
            IsEditing = false;
            mypageSearchItem.RaisePropertyChanged(nameof(FilterGroupItem.FilterCollectionMenu));
        }

        // Assigned after the button flags are set.
        Items[1].FilterCollectionMenu = collectionMenu;
        // Marks the collection store dirty after every reload, including when the list is empty.
        collectionDBManager.SetDirty(true);
    }
}
