/*
 * Drives a bookshelf screen: it loads books from a repository, narrows them to the current
 * collection, groups them into series, subscription or single-book entries, and exposes searched,
 * filtered or series-level lists for binding. Items holds one entry per loaded book, and replacing
 * it rebuilds FilteredItems. The FilteredItems setter refreshes the empty-state model, raises
 * change notification and calls Start on the sync worker while watching. Search, filter keys and
 * opening a series each replace FilteredItems or SeriesItems and then set ShownCount before
 * UpdateTitleHeader reads it. Manage mode tracks per-entry selection over whichever list is
 * active, and the menu handlers change collections, reload the books and send a UiEvents message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using App.Views;

internal sealed class BookShelfViewModel : NotifyingModel, IShelfPresenter
{
	/// <summary>
	/// Created on the first StartWatching call and reused after that; NotifySyncWorker touches it
	/// only while isWatching is true.
	/// </summary>
	private BookSyncWorker syncWorker;

	/// <summary>
	/// Only StartWatching sets this to true, and it creates the worker first, so NotifySyncWorker
	/// never finds a null worker. During construction this is still false, so the property setters
	/// that loading runs skip the worker.
	/// </summary>
	private bool isWatching;

	/// <summary>
	/// Invoked with no null check by the collection handlers and by TryRemoveItemsAsync, so a
	/// handler must be attached before they run.
	/// </summary>
	public MessageHandler UiEvents;

	/// <summary>
	/// The search text that ApplySearch last acted on; it lets ApplySearch skip a repeated run for
	/// the same text.
	/// </summary>
	private string lastSearchText;

	private string searchText;

	/// <summary>
	/// LoadBooks fills this from the repository; RebuildFilteredItems then replaces it with only
	/// the books that fit the current collection.
	/// </summary>
	private System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book> bookList;

	/// <summary>
	/// One ungrouped entry per loaded book. Search and most filter keys select from this list
	/// rather than from the grouped one.
	/// </summary>
	private System.Collections.ObjectModel.ObservableCollection<BookShelfItem> items;

	private System.Collections.ObjectModel.ObservableCollection<BookShelfItem> filteredItems;

	private System.Collections.ObjectModel.ObservableCollection<BookShelfItem> seriesItems;

	/// <summary>
	/// Set differently on each path: the number of books after a rebuild, the number of entries
	/// after a search or series open, and the sum of Books.Count after a filter.
	/// </summary>
	public int ShownCount;

	private string titleHeader;

	private bool isMarkFinishedBannerVisible;

	private string markFinishedBannerText;

	private bool isLikelyFinishedBanner;

	/// <summary>
	/// SetFilterKey keeps the old value when given null or empty. UpdateFilterActive and
	/// UpdateTitleHeader call Equals on it, so it must be set before either of them runs.
	/// </summary>
	public string ActiveFilterKey;

	private string sortKey;

	public string FilterDisplayName;

	private bool isFilterActive;

	private string shelfModeTitle;

	private string shelfMode;

	private string sortBookByTitle;

	private bool isManageBook;

	private bool isSeriesMode;

	/// <summary>
	/// Written directly, without notification; UpdateSelectedAllTitle and HaveSelectedBook show its
	/// state to the view.
	/// </summary>
	private bool isAllSelected;

	private string selectedAllTitle;

	private bool haveSelectedBook;

	private valtara.CustomView.EmptyView.EmptyGridModel emptyModel;

	public bool IsLoading;

	private System.Windows.Input.ICommand searchCommand;

	private System.Windows.Input.ICommand clearSearchCommand;

	/// <summary>
	/// Field initializers run before the constructor body, so each service is fetched from
	/// ServiceRegistry once, before InitializeSettings uses it.
	/// </summary>
	private IAsyncOperations asyncOperations = ServiceRegistry.GetHostProvider();

	private IBookRepository bookRepository = ServiceRegistry.GetAccountProvider();

	private ICollectionStore collectionStore = ServiceRegistry.GetNetworkClient();

	private BookPathResolver bookPathResolver = ServiceRegistry.GetSessionCache();

	private IConsentQuery consentQuery = ServiceRegistry.GetClipboardService();

	/// <summary>
	/// Cleared in the constructor. ResetSelectionAsync only sets existing keys to false and never
	/// adds keys.
	/// </summary>
	public System.Collections.Generic.Dictionary<string, bool> BookSelectionMap = new System.Collections.Generic.Dictionary<string, bool>();

	/// <summary>
	/// When the id equals this default, RebuildFilteredItems keeps the books that are absent from
	/// the id list loaded for it. Any other id keeps only the books present in its list.
	/// </summary>
	private string currentCollectionId = CallerCheck.anw(1061127153);

	public string CurrentCollectionID
	{
		get
		{
			return currentCollectionId;
		}
		// Raises no notification and triggers no reload; after changing it, the caller must run
		// LoadBooks or RebuildFilteredItems to see the effect.
		set
		{
			if (!(currentCollectionId == value))
			{
				currentCollectionId = value;
			}
		}
	}

	public string SearchText
	{
		get
		{
			return searchText;
		}
		// Each distinct value runs ApplySearch at once, so every keystroke bound here filters the
		// shelf.
		set
		{
			if (!(searchText == value))
			{
				searchText = value;
				RaisePropertyChanged(CallerCheck.anw(1061100726));
				ApplySearch();
			}
		}
	}

	public System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book> BookList
	{
		get
		{
			return bookList;
		}
		set
		{
			bookList = value;
		}
	}

	public System.Collections.ObjectModel.ObservableCollection<BookShelfItem> Items
	{
		get
		{
			return items;
		}
		// The check compares references, so only assigning a different collection rebuilds;
		// changing the current collection in place does not.
		set
		{
			if (!((object)items == value))
			{
				items = value;
				RebuildFilteredItems();
			}
		}
	}

	public System.Collections.ObjectModel.ObservableCollection<BookShelfItem> FilteredItems
	{
		get
		{
			return filteredItems;
		}
		// UpdateEmptyModel reads Count on the new value, so this must not be set to null. The
		// empty model is updated before the change is raised.
		set
		{
			if (!((object)filteredItems == value))
			{
				filteredItems = value;
				UpdateEmptyModel();
				RaisePropertyChanged(CallerCheck.anw(1061100709));
				NotifySyncWorker();
			}
		}
	}

	public System.Collections.ObjectModel.ObservableCollection<BookShelfItem> SeriesItems
	{
		get
		{
			return seriesItems;
		}
		set
		{
			if (!((object)seriesItems == value))
			{
				seriesItems = value;
				RaisePropertyChanged(CallerCheck.anw(1061100753));
				NotifySyncWorker();
			}
		}
	}

	public string TitleHeader
	{
		get
		{
			return titleHeader;
		}
		set
		{
			if (!(titleHeader == value))
			{
				titleHeader = value;
				RaisePropertyChanged(CallerCheck.anw(1061100751));
			}
		}
	}

	public bool IsMarkFinishedBannerVisible
	{
		get
		{
			return isMarkFinishedBannerVisible;
		}
		// Raises notification on every assignment, even when the value is unchanged.
		set
		{
			isMarkFinishedBannerVisible = value;
			RaisePropertyChanged(CallerCheck.anw(1061100797));
		}
	}

	public string MarkFinishedBannerText
	{
		get
		{
			return markFinishedBannerText;
		}
		set
		{
			markFinishedBannerText = value;
			RaisePropertyChanged(CallerCheck.anw(1061100571));
		}
	}

	public bool IsLikelyFinishedBanner
	{
		get
		{
			return isLikelyFinishedBanner;
		}
		set
		{
			isLikelyFinishedBanner = value;
			RaisePropertyChanged(CallerCheck.anw(1061100606));
		}
	}

	public string MarkAllActionText => StringExtensions.Translate(CallerCheck.anw(1061100625));

	public string SeeLikelyLinkText => StringExtensions.Translate(CallerCheck.anw(1061100669));

	public bool IsFilterActive
	{
		get
		{
			return isFilterActive;
		}
		set
		{
			if (!(isFilterActive == value))
			{
				isFilterActive = value;
				RaisePropertyChanged(CallerCheck.anw(1061098395));
			}
		}
	}

	public string ShelfModeTitle
	{
		get
		{
			return shelfModeTitle;
		}
		set
		{
			if (!(shelfModeTitle == value))
			{
				shelfModeTitle = value;
				RaisePropertyChanged(CallerCheck.anw(1061098422));
			}
		}
	}

	public string ShelfMode
	{
		get
		{
			return shelfMode;
		}
		set
		{
			if (!(shelfMode == value))
			{
				shelfMode = value;
				RaisePropertyChanged(CallerCheck.anw(1061098401));
			}
		}
	}

	public string SortBookByTitle
	{
		get
		{
			return sortBookByTitle;
		}
		set
		{
			if (!(sortBookByTitle == value))
			{
				sortBookByTitle = value;
				RaisePropertyChanged(CallerCheck.anw(1061098449));
			}
		}
	}

	public bool IsManageBook
	{
		get
		{
			return isManageBook;
		}
		set
		{
			if (!(isManageBook == value))
			{
				isManageBook = value;
				RaisePropertyChanged(CallerCheck.anw(1061100244));
			}
		}
	}

	public bool IsSeriesMode
	{
		get
		{
			return isSeriesMode;
		}
		// Switching this moves GetActiveItems, and so all selection work, between SeriesItems and
		// FilteredItems.
		set
		{
			if (!(isSeriesMode == value))
			{
				isSeriesMode = value;
				RaisePropertyChanged(CallerCheck.anw(1061098443));
				NotifySyncWorker();
			}
		}
	}

	public string SelectedAllTitle
	{
		get
		{
			return selectedAllTitle;
		}
		set
		{
			if (!(selectedAllTitle == value))
			{
				selectedAllTitle = value;
				RaisePropertyChanged(CallerCheck.anw(1061098488));
			}
		}
	}

	public bool HaveSelectedBook
	{
		get
		{
			return haveSelectedBook;
		}
		set
		{
			if (!(haveSelectedBook == value))
			{
				haveSelectedBook = value;
				RaisePropertyChanged(CallerCheck.anw(1061098257));
			}
		}
	}

	public valtara.CustomView.EmptyView.EmptyGridModel EmptyModel
	{
		get
		{
			return emptyModel;
		}
		set
		{
			emptyModel = value;
			RaisePropertyChanged(CallerCheck.anw(1061098250));
		}
	}

	/// <summary>
	/// Wraps the public IsLoading field; writing that field directly skips the notification.
	/// </summary>
	public bool isShowLoading
	{
		get
		{
			return IsLoading;
		}
		set
		{
			IsLoading = value;
			RaisePropertyChanged(CallerCheck.anw(1061098297));
		}
	}

	public string SearchPlaceHolderText => StringExtensions.Translate(CallerCheck.anw(1061141574));

	public System.Windows.Input.ICommand SearchCommand
	{
		get
		{
			return searchCommand;
		}
		set
		{
			searchCommand = value;
		}
	}

	public System.Windows.Input.ICommand ClearSearchCommand
	{
		get
		{
			return clearSearchCommand;
		}
		set
		{
			clearSearchCommand = value;
		}
	}

	/// <summary>
	/// The order matters. Settings come first because CreateItems passes ShelfMode into every entry
	/// and UpdateTitleHeader needs ActiveFilterKey. Watching starts last, so the setters that
	/// loading triggers do not reach the worker.
	/// </summary>
	public BookShelfViewModel(string collectionId)
	{
		CurrentCollectionID = collectionId;
		BookSelectionMap.Clear();
		InitializeSettings();
		LoadBooks();
		SearchCommand = new RelayCommand(_ => ApplySearch());
		ClearSearchCommand = new RelayCommand(_ => ClearSearch());
		StartWatching();
	}

	/// <summary>
	/// A second call reuses the existing worker and calls Start on it again.
	/// </summary>
	public void StartWatching()
	{
		if (syncWorker == null)
		{
			syncWorker = new BookSyncWorker(this);
		}
		isWatching = true;
		syncWorker.Start();
	}

	public void StopWatching()
	{
		isWatching = false;
		// The null-conditional call covers a view model whose watching never started.
		syncWorker?.Stop();
	}

	private void NotifySyncWorker()
	{
		if (isWatching)
		{
			syncWorker.Start();
		}
	}

	/// <summary>
	/// Blank stored user values fall back to the default keys. SetSortKey and SetShelfMode also
	/// write the chosen value back through async calls that are not awaited.
	/// </summary>
	private void InitializeSettings()
	{
		SetFilterKey(ConfigTexts.ConfigText01);
		if (!string.IsNullOrEmpty(asyncOperations.GetCurrentUser().SortBookBy))
		{
			SetSortKey(asyncOperations.GetCurrentUser().SortBookBy);
		}
		else
		{
			SetSortKey(DisplayStrings.CaptionKey);
		}
		if (!string.IsNullOrEmpty(asyncOperations.GetCurrentUser().ShelfMode))
		{
			SetShelfMode(asyncOperations.GetCurrentUser().ShelfMode);
		}
		else
		{
			SetShelfMode(KnownValues.PrimaryValue);
		}
	}

	/// <summary>
	/// Assigning Items goes through its setter into RebuildFilteredItems, so one call reloads,
	/// groups, sorts and refreshes the header. Every new entry is created selected.
	/// </summary>
	public void LoadBooks()
	{
		System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book> books = new System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book>(bookRepository.GetBooks()) ?? new System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book>();
		BookList = books;
		System.Collections.Generic.List<BookShelfItem> created = CreateItems(BookList, true);
		Items = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(created);
	}

	public System.Collections.ObjectModel.ObservableCollection<BookShelfItem> SelectedBookCategories => GetActiveItems();

	public System.Collections.ObjectModel.ObservableCollection<BookShelfItem> GetActiveItems()
	{
		if (!IsSeriesMode)
		{
			return FilteredItems;
		}
		return SeriesItems;
	}

	/// <summary>
	/// Builds one entry per book, passing its expiry from the repository, the given selection state
	/// and the current shelf and manage modes.
	/// </summary>
	private System.Collections.Generic.List<BookShelfItem> CreateItems(System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book> books, bool isSelected)
	{
		System.Collections.Generic.List<BookShelfItem> result = new System.Collections.Generic.List<BookShelfItem>();
		foreach (valtara.Business.MyBook.Model.Book item in books)
		{
			BookShelfItem shelfItem = new BookShelfItem(item, ShelfMode, bookRepository.IsExpired(item), isSelected, IsManageBook);
			result.Add(shelfItem);
		}
		return result;
	}

	/// <summary>
	/// Groups the books in the collection into shelf entries. For example, two books with SeriesID
	/// 7 and one with SeriesID 0 and SubsID 0 give two entries: a series group holding two books
	/// with IsSeries true, and a single-book entry.
	/// </summary>
	public void RebuildFilteredItems()
	{
		BookShelfItem group;
		System.Collections.Generic.Dictionary<string, BookShelfItem> groups;
		System.Collections.Generic.List<BookShelfItem> grouped = new System.Collections.Generic.List<BookShelfItem>();
		groups = new System.Collections.Generic.Dictionary<string, BookShelfItem>();
		System.Collections.Generic.List<string> bookIds = collectionStore.LoadCollection(CurrentCollectionID);
		if (CurrentCollectionID == CallerCheck.anw(1061127153))
		{
			// This filters the existing BookList rather than a fresh load, so running it twice for
			// the same collection gives the same set. To widen the set again, LoadBooks must run
			// first.
			BookList = new System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book>(System.Linq.Enumerable.Where(BookList, (valtara.Business.MyBook.Model.Book book) => !bookIds.Contains(book.BookID)));
		}
		else
		{
			BookList = new System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book>(System.Linq.Enumerable.Where(BookList, (valtara.Business.MyBook.Model.Book book) => bookIds.Contains(book.BookID)));
		}
		foreach (valtara.Business.MyBook.Model.Book item in BookList)
		{
			// A positive series id takes precedence over a subscription id, so a book with both
			// joins its series group.
			if (item.SeriesID > 0)
			{
				// The key is formatted from the id and looked up, so later books with the same id
				// are added to the group that was made first.
				if (!groups.TryGetValue(string.Format(CallerCheck.anw(1061098325), item.SeriesID), out group))
				{
					group = new BookShelfItem(ShelfMode, string.Format(CallerCheck.anw(1061098325), item.SeriesID));
					group.Title = item.SeriesName;
				}
			}
			else if (item.SubsID > 0)
			{
				if (!groups.TryGetValue(string.Format(CallerCheck.anw(1061098329), item.SubsID), out group))
				{
					group = new BookShelfItem(ShelfMode, string.Format(CallerCheck.anw(1061098329), item.SubsID));
					group.Title = item.SubsName;
				}
			}
			else
			{
				// A single book always gets a new entry keyed by its BookID. If the BookID is
				// already a key, the entry is not added, and that book does not appear.
				group = new BookShelfItem(ShelfMode, item.BookID);
				group.Title = item.BookName;
			}
			group.Books.Add(item);
			// A group is marked as a series only once it holds more than one book, so a series
			// with one book on the shelf shows as a plain entry.
			if (group.Books.Count > 1)
			{
				group.IsSeries = true;
			}
			else
			{
				group.IsSeries = false;
			}
			// Set again for each book, so a group ends with the expiry of the last book added to
			// it.
			group.IsExpired = bookRepository.IsExpired(item);
			// Adding only on the first sight of a tag keeps grouped in the order in which each
			// group first appeared.
			if (!groups.ContainsKey(group.Tag))
			{
				groups.Add(group.Tag, group);
				grouped.Add(group);
			}
		}
		System.Collections.Generic.List<BookShelfItem> sorted = SortSeriesBooks(grouped);
		FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(sorted);
		StartDownloadMonitor(FilteredItems);
		ShownCount = BookList.Count;
		UpdateTitleHeader(null);
	}

	/// <summary>
	/// Reorders the Books of each multi-book group and returns the same list. The user's series
	/// sort setting is checked first, ascending or descending by SeriesIssueID. Failing that, one
	/// of four sort keys gives ascending order; otherwise the group keeps its order.
	/// </summary>
	public System.Collections.Generic.List<BookShelfItem> SortSeriesBooks(System.Collections.Generic.List<BookShelfItem> groups)
	{
		foreach (BookShelfItem item in groups)
		{
			if (!item.IsSeries)
			{
				continue;
			}
			if (asyncOperations.GetCurrentUser().SortSeriesBy == CallerCheck.anw(1061143256))
			{
				item.Books = new System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book>(item.Books.OrderByDescending((valtara.Business.MyBook.Model.Book b) => b.SeriesIssueID));
			}
			else if (asyncOperations.GetCurrentUser().SortSeriesBy == CallerCheck.anw(1061143208))
			{
				item.Books = new System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book>(item.Books.OrderBy((valtara.Business.MyBook.Model.Book b) => b.SeriesIssueID));
			}
			else if (sortKey == DisplayStrings.NoticeKey || sortKey == DisplayStrings.ErrorKey || sortKey == DisplayStrings.WarningKey || sortKey == DisplayStrings.InfoKey)
			{
				item.Books = new System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book>(item.Books.OrderBy((valtara.Business.MyBook.Model.Book b) => b.SeriesIssueID));
			}
		}
		return groups;
	}

	/// <summary>
	/// Shows the books of one group as separate entries that inherit the group's selection state.
	/// ShownCount becomes the number of those entries, and the header shows the group title.
	/// </summary>
	public void OpenSeries(BookShelfItem group)
	{
		System.Collections.Generic.List<BookShelfItem> created = CreateItems(group.Books, group.IsSelected);
		SeriesItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(created);
		foreach (BookShelfItem series in SeriesItems)
		{
			// Only books with a positive SeriesIssueID show an issue number.
			if (series.Books.FirstOrDefault().SeriesIssueID > 0)
			{
				series.IsShowIssueNumber = true;
			}
		}
		StartDownloadMonitor(SeriesItems);
		ShownCount = SeriesItems.Count;
		UpdateTitleHeader(group.Title);
		// Set last, so that GetActiveItems switches to SeriesItems only after they are in place.
		IsSeriesMode = true;
	}

	/// <summary>
	/// Rebuilds the open series from the freshly filtered shelf. It matches on the SeriesID of the
	/// first shown book, or on its SubsID for a subscription group. If that group is no longer on
	/// the shelf, the old SeriesItems stay as they are.
	/// </summary>
	public void RefreshSeriesView()
	{
		if (IsSeriesMode && SeriesItems != null && !SeriesItems.IsEmpty())
		{
			int seriesId = SeriesItems.FirstOrDefault().Books.FirstOrDefault().SeriesID;
			// A subscription group has no series id (0), so it is matched on its subscription id.
			int subsId = SeriesItems.FirstOrDefault().Books.FirstOrDefault().SubsID;
			System.Collections.ObjectModel.ObservableCollection<BookShelfItem> matches = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(FilteredItems.Where((BookShelfItem item) => item.Books.FirstOrDefault()?.SeriesID == seriesId && (seriesId > 0 || item.Books.FirstOrDefault()?.SubsID == subsId)).ToList());
			if (matches.Count == 0)
			{
				return;
			}
			System.Collections.Generic.List<BookShelfItem> created = CreateItems(matches.FirstOrDefault().Books, matches.FirstOrDefault().IsSelected);
			SeriesItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(created);
			foreach (BookShelfItem series in SeriesItems)
			{
				if (series.Books.FirstOrDefault().SeriesIssueID > 0)
				{
					series.IsShowIssueNumber = true;
				}
			}
			StartDownloadMonitor(SeriesItems);
			ShownCount = SeriesItems.Count;
			UpdateTitleHeader(matches.FirstOrDefault().Title);
			IsSeriesMode = true;
		}
	}

	/// <summary>
	/// Creates a new monitor for the given list on each call and keeps no reference to it.
	/// </summary>
	private void StartDownloadMonitor(System.Collections.ObjectModel.ObservableCollection<BookShelfItem> shelfItems)
	{
		new BookDownloadMonitor(shelfItems, this).StartDownload();
	}

	/// <summary>
	/// Returns early when both texts are empty or when they are equal. string.Equals is also true
	/// when both are null.
	/// </summary>
	public void ApplySearch()
	{
		if ((string.IsNullOrEmpty(lastSearchText) && string.IsNullOrEmpty(SearchText)) || string.Equals(lastSearchText, SearchText))
		{
			return;
		}
		// With empty text or no items, the shelf returns to the active filter, because
		// ApplyFilterKey(null) keeps the current key.
		if (string.IsNullOrEmpty(SearchText) || Items == null || Items.Count <= 0)
		{
			ApplyFilterKey(null);
			lastSearchText = SearchText;
			IsSeriesMode = false;
			return;
		}
		// Matches against the ungrouped Items, so search results are per-book entries, not series
		// groups.
		FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(System.Linq.Enumerable.Where(Items, new System.Func<BookShelfItem, bool>(MatchesSearch)));
		foreach (BookShelfItem filteredItem in FilteredItems)
		{
			if (filteredItem.Books.FirstOrDefault().SeriesIssueID > 0)
			{
				filteredItem.IsShowIssueNumber = true;
			}
		}
		ShownCount = FilteredItems.Count;
		StartDownloadMonitor(FilteredItems);
		UpdateTitleHeader(null);
		IsSeriesMode = false;
		// In manage mode, a new result set starts with nothing selected.
		if (IsManageBook)
		{
			isAllSelected = false;
			ApplySelectionToAll();
		}
		// Recorded only after the work is done, so a later identical query is skipped.
		lastSearchText = SearchText;
	}

	public void ClearSearch()
	{
		// Goes through the SearchText setter, which runs ApplySearch and takes its empty-text
		// branch.
		if (!string.IsNullOrEmpty(SearchText))
		{
			SearchText = string.Empty;
		}
	}

	/// <summary>
	/// An empty key is ignored. The persisting call is not awaited, so the stored value may be
	/// written after this method returns.
	/// </summary>
	private void SetSortKey(string key)
	{
		if (!string.IsNullOrEmpty(key))
		{
			sortKey = key;
			asyncOperations.SetSortBookByAsync(sortKey);
			SortBookByTitle = StringExtensions.Translate(sortKey);
		}
	}

	private void SetShelfMode(string mode)
	{
		if (!string.IsNullOrEmpty(mode))
		{
			ShelfMode = mode;
			asyncOperations.SetShelfModeAsync(ShelfMode);
			ShelfModeTitle = StringExtensions.Translate(ShelfMode);
		}
	}

	private void SetFilterKey(string key)
	{
		// Passing null or empty keeps the current key; ApplyFilterKey(null) relies on this to
		// reapply the same filter.
		ActiveFilterKey = (string.IsNullOrEmpty(key) ? ActiveFilterKey : key);
		FilterDisplayName = StringExtensions.Translate(ActiveFilterKey);
		UpdateFilterActive();
	}

	private void UpdateFilterActive()
	{
		if (ActiveFilterKey.Equals(ConfigTexts.ConfigText01))
		{
			IsFilterActive = false;
		}
		else
		{
			IsFilterActive = true;
		}
	}

	/// <summary>
	/// Callers cannot await this method. LoadBooks runs only after SyncBookAsync completes, and it
	/// rebuilds the shelf again at that point.
	/// </summary>
	public async void ChangeSortAsync(string key)
	{
		SetSortKey(key);
		await bookRepository.SyncBookAsync(0);
		LoadBooks();
	}

	public void ChangeShelfMode(string mode)
	{
		SetShelfMode(mode);
		// Updates ShelfMode on the existing entries and wraps them in a new collection, so the
		// FilteredItems setter fires.
		FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(FilteredItems.Select(ApplyShelfMode));
	}

	/// <summary>
	/// Every key first rebuilds the grouped shelf and then narrows it. Two keys filter the grouped
	/// FilteredItems; the others select from the per-book Items.
	/// </summary>
	public void ApplyFilterKey(string key)
	{
		SetFilterKey(key);
		RebuildFilteredItems();
		if (ActiveFilterKey.Equals(ConfigTexts.ConfigText01))
		{
			// The default key re-sorts and reloads asynchronously, so a second rebuild follows
			// after the sync.
			ChangeSortAsync(sortKey);
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText02))
		{
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(FilteredItems.Where((BookShelfItem b) => b.IsBookUnRead).ToList());
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText03))
		{
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(FilteredItems.Where((BookShelfItem b) => b.IsBookInProgress).ToList());
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText04))
		{
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where((BookShelfItem b) => b.IsBookFinishRead).ToList());
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText05))
		{
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where((BookShelfItem b) => b.IsBookNotDownload).ToList());
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText06))
		{
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where((BookShelfItem b) => b.IsBookIsFamiShare).ToList());
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText08))
		{
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where((BookShelfItem b) => b.IsBookIsShare).ToList());
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText11))
		{
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where((BookShelfItem b) => b.IsBookDownload).ToList());
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText09))
		{
			// The two download-state keys first recompute IsBookDownloadFinish from the first book
			// of each entry, then filter on that flag.
			foreach (BookShelfItem item in Items)
			{
				if (ReadingProgress.IsBookDownloaded(item.Books.FirstOrDefault()))
				{
					item.IsBookDownloadFinish = true;
				}
				else
				{
					item.IsBookDownloadFinish = false;
				}
			}
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where((BookShelfItem b) => b.IsBookDownloadFinish).ToList());
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText10))
		{
			foreach (BookShelfItem item2 in Items)
			{
				if (ReadingProgress.IsBookDownloaded(item2.Books.FirstOrDefault()))
				{
					item2.IsBookDownloadFinish = true;
				}
				else
				{
					item2.IsBookDownloadFinish = false;
				}
			}
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where((BookShelfItem b) => !b.IsBookDownloadFinish).ToList());
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText12))
		{
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where((BookShelfItem b) => b.IsLikelyFinished).ToList());
		}
		else if (ActiveFilterKey.Equals(ConfigTexts.ConfigText13))
		{
			FilteredItems = new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where((BookShelfItem b) => !b.IsLikelyFinished).ToList());
		}
		// Counts books, not entries. For example, a series entry with 3 books plus two single
		// entries gives 5.
		ShownCount = 0;
		foreach (BookShelfItem filteredItem in FilteredItems)
		{
			ShownCount += filteredItem.Books.Count;
		}
		UpdateTitleHeader(null);
		UpdateFinishedBanner();
		if (IsManageBook)
		{
			isAllSelected = false;
			ApplySelectionToAll();
		}
	}

	/// <summary>
	/// The banner is hidden in manage mode. For the key that keeps IsLikelyFinished entries, it
	/// shows only when ShownCount is above zero. For the opposite key, it shows when any entry in
	/// Items is likely finished, even if the shown list is empty.
	/// </summary>
	public void UpdateFinishedBanner()
	{
		if (IsManageBook || string.IsNullOrEmpty(ActiveFilterKey))
		{
			IsMarkFinishedBannerVisible = false;
			return;
		}
		if (ActiveFilterKey.Equals(ConfigTexts.ConfigText12))
		{
			IsLikelyFinishedBanner = true;
			IsMarkFinishedBannerVisible = ShownCount > 0;
			MarkFinishedBannerText = string.Format(StringExtensions.Translate(CallerCheck.anw(1061098317)), ShownCount);
			return;
		}
		if (ActiveFilterKey.Equals(ConfigTexts.ConfigText13))
		{
			IsLikelyFinishedBanner = false;
			bool flag = Items != null && Items.Any((BookShelfItem b) => b.IsLikelyFinished);
			IsMarkFinishedBannerVisible = flag;
			MarkFinishedBannerText = string.Format(StringExtensions.Translate(CallerCheck.anw(1061098346)), ShownCount);
		}
		else
		{
			IsMarkFinishedBannerVisible = false;
		}
	}

	/// <summary>
	/// Returns the distinct ids of the shown books, with sample books left out ("mark all
	/// finished" sends them on). Books in groups count as well as single books.
	/// </summary>
	public System.Collections.Generic.List<string> GetDistinctNames()
	{
		if (FilteredItems == null)
		{
			return new System.Collections.Generic.List<string>();
		}
		return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(FilteredItems.SelectMany((BookShelfItem it) => it.Books).Where((valtara.Business.MyBook.Model.Book b) => !b.IsSample).Select((valtara.Business.MyBook.Model.Book b) => b.BookID)));
	}

	/// <summary>
	/// A non-empty title is used as given; otherwise the label comes from the search state first
	/// and then from the active filter. Each form takes ShownCount as its count.
	/// </summary>
	public void UpdateTitleHeader(string title)
	{
		if (string.IsNullOrEmpty(title))
		{
			if (string.IsNullOrEmpty(SearchText))
			{
				if (ActiveFilterKey.Equals(ConfigTexts.ConfigText01))
				{
					TitleHeader = string.Format(CallerCheck.anw(1061098167), StringExtensions.Translate(CallerCheck.anw(1061137541)), ShownCount);
				}
				else
				{
					TitleHeader = string.Format(CallerCheck.anw(1061098167), StringExtensions.Translate(ActiveFilterKey), ShownCount);
				}
			}
			else
			{
				TitleHeader = string.Format(CallerCheck.anw(1061098167), StringExtensions.Translate(CallerCheck.anw(1061141611)), ShownCount);
			}
		}
		else
		{
			TitleHeader = string.Format(CallerCheck.anw(1061098167), title, ShownCount);
		}
	}

	/// <summary>
	/// Entering manage mode clears every selection; leaving it marks every entry selected again.
	/// For example, SetManageMode(true) sets isAllSelected to false, so all entries are unselected
	/// and HaveSelectedBook is false.
	/// </summary>
	public void SetManageMode(bool manage)
	{
		if (IsManageBook != manage)
		{
			IsManageBook = manage;
			isAllSelected = !manage;
			ApplySelectionToAll();
		}
	}

	public void ToggleSelectAll()
	{
		isAllSelected = !isAllSelected;
		ApplySelectionToAll();
	}

	/// <summary>
	/// HaveSelectedBook simply mirrors isAllSelected here; it does not count the entries.
	/// </summary>
	private void ApplySelectionToAll()
	{
		foreach (BookShelfItem item in GetActiveItems())
		{
			item.IsSelected = isAllSelected;
			item.IsManageBook = IsManageBook;
		}
		UpdateSelectedAllTitle();
		HaveSelectedBook = isAllSelected;
	}

	/// <summary>
	/// Toggles every entry whose Tag matches the target and counts the selected entries in the same
	/// pass. For example, with 4 entries of which 2 end up selected, isAllSelected is false and
	/// HaveSelectedBook is true.
	/// </summary>
	public void ToggleItemSelection(BookShelfItem target)
	{
		int num = 0;
		foreach (BookShelfItem item in GetActiveItems())
		{
			if (item.Tag == target.Tag)
			{
				item.IsSelected = !item.IsSelected;
			}
			if (item.IsSelected)
			{
				num++;
			}
		}
		if (num == 0)
		{
			isAllSelected = false;
			HaveSelectedBook = false;
		}
		else if (num == GetActiveItems().Count)
		{
			isAllSelected = true;
			HaveSelectedBook = true;
		}
		else
		{
			isAllSelected = false;
			HaveSelectedBook = true;
		}
		UpdateSelectedAllTitle();
	}

	/// <summary>
	/// Returns entries from Items whose Tag equals the BookID of any book in a selected entry of the
	/// active list, not the shown entries themselves.
	/// </summary>
	public System.Collections.Generic.List<BookShelfItem> GetSelectedItems()
	{
		if (IsSeriesMode)
		{
			return System.Linq.Enumerable.ToList(new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where(IsInSeriesItems)));
		}
		return System.Linq.Enumerable.ToList(new System.Collections.ObjectModel.ObservableCollection<BookShelfItem>(Items.Where(IsInFilteredItems)));
	}

	private void UpdateSelectedAllTitle()
	{
		SelectedAllTitle = ((!isAllSelected) ? StringExtensions.Translate(CallerCheck.anw(1061139335)) : StringExtensions.Translate(CallerCheck.anw(1061135137)));
	}

	/// <summary>
	/// The target collection id comes from the clicked item's DataContext, and the chosen entries
	/// come from its parent menu's DataContext. Books are added to the target and, unless the
	/// current id is the default, removed from the current collection. Then the shelf reloads,
	/// manage and series modes end, and the collections sync.
	/// </summary>
	public async void OnMoveItemClick(object sender, RoutedEventArgs e)
	{
		MenuItem menuItem = (MenuItem)sender;
		List<string> categorySelectedTags = ((menuItem.Parent as MenuItem).DataContext as List<BookShelfItem>).SelectMany((BookShelfItem c) => c.Books.Select((valtara.Business.MyBook.Model.Book b) => b.BookID)).ToList();
		await collectionStore.SaveListAsync(menuItem.DataContext as string, categorySelectedTags);
		if (CurrentCollectionID != CallerCheck.anw(1061127153))
		{
			await collectionStore.RemoveAsync(CurrentCollectionID, categorySelectedTags);
		}
		LoadBooks();
		SetManageMode(false);
		IsSeriesMode = false;
		UiEvents(ServiceEndpoints.SecondaryEndpoint);
		await collectionStore.SyncAllUserCollectionAsync();
	}

	/// <summary>
	/// Removes the chosen books from the collection named by the clicked item's DataContext,
	/// whatever collection is currently shown.
	/// </summary>
	public async void OnRemoveItemClick(object sender, RoutedEventArgs e)
	{
		MenuItem menuItem = (MenuItem)sender;
		List<string> categorySelectedTags = ((menuItem.Parent as MenuItem).DataContext as List<BookShelfItem>).SelectMany((BookShelfItem c) => c.Books.Select((valtara.Business.MyBook.Model.Book b) => b.BookID)).ToList();
		await collectionStore.RemoveAsync(menuItem.DataContext as string, categorySelectedTags);
		LoadBooks();
		SetManageMode(false);
		IsSeriesMode = false;
		UiEvents(ServiceEndpoints.SecondaryEndpoint);
		await collectionStore.SyncAllUserCollectionAsync();
	}

	/// <summary>
	/// Removes the chosen books from the collection currently shown.
	/// </summary>
	public async void OnRemoveSelectedClick(object sender, RoutedEventArgs e)
	{
		List<string> categorySelectedTags = (((MenuItem)sender).DataContext as List<BookShelfItem>).SelectMany((BookShelfItem c) => c.Books.Select((valtara.Business.MyBook.Model.Book b) => b.BookID)).ToList();
		await collectionStore.RemoveAsync(CurrentCollectionID, categorySelectedTags);
		LoadBooks();
		SetManageMode(false);
		IsSeriesMode = false;
		UiEvents(ServiceEndpoints.SecondaryEndpoint);
		await collectionStore.SyncAllUserCollectionAsync();
	}

	/// <summary>
	/// Removes the books from each user collection in turn, awaiting each removal before the next
	/// one starts.
	/// </summary>
	public async void OnRemoveFromAllCollectionsClick(object sender, RoutedEventArgs e)
	{
		List<string> categorySelectedTags = (((MenuItem)sender).DataContext as List<BookShelfItem>).SelectMany((BookShelfItem c) => c.Books.Select((valtara.Business.MyBook.Model.Book b) => b.BookID)).ToList();
		List<valtara.DataAccess.Database.CollectionDB.CollectionDBTable> reqModel = collectionStore.GetUserCollections();
		foreach (valtara.DataAccess.Database.CollectionDB.CollectionDBTable item in reqModel)
		{
			await collectionStore.RemoveAsync(item.collection_id, categorySelectedTags);
		}
		LoadBooks();
		SetManageMode(false);
		IsSeriesMode = false;
		UiEvents(ServiceEndpoints.SecondaryEndpoint);
		await collectionStore.SyncAllUserCollectionAsync();
	}

	/// <summary>
	/// Uses only the first book of each entry, both for deleting downloads and for resetting map
	/// entries. Map keys that are missing are left absent.
	/// </summary>
	public async System.Threading.Tasks.Task ResetSelectionAsync(List<BookShelfItem> selectedItems)
	{
		List<string> selectedBook = selectedItems.Select((BookShelfItem b) => b.Books.FirstOrDefault().BookID).ToList();
		await bookRepository.DeleteDownloadsAsync(selectedBook);
		foreach (BookShelfItem item in selectedItems)
		{
			if (BookSelectionMap.ContainsKey(item.Books.FirstOrDefault().BookID))
			{
				BookSelectionMap[item.Books.FirstOrDefault().BookID] = false;
			}
		}
		StartDownloadMonitor(IsSeriesMode ? SeriesItems : FilteredItems);
	}

	/// <summary>
	/// Collects every book of each entry. Syncing and the UiEvents message happen only when the
	/// removal succeeds.
	/// </summary>
	public async System.Threading.Tasks.Task<bool> TryRemoveItemsAsync(List<BookShelfItem> selectedItems)
	{
		List<string> books = selectedItems.SelectMany((BookShelfItem c) => c.Books.Select((valtara.Business.MyBook.Model.Book b) => b.BookID)).ToList();
		FluentResults.Result result = await bookRepository.RemoveBooksAsync(books);
		if (result.IsSuccess)
		{
			await bookRepository.SyncBookAsync(0);
			UiEvents(ServiceEndpoints.SecondaryEndpoint);
		}
		return result.IsSuccess;
	}

	public void ReleaseBookCovers()
	{
		// A full collection plus waiting for pending finalizers means that objects awaiting
		// finalization have been finalized before ProcessBook runs on each book.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		foreach (valtara.Business.MyBook.Model.Book book in BookList)
		{
			bookPathResolver.ProcessBook(book);
		}
	}

	private void UpdateEmptyModel()
	{
		// The empty-state model appears only for an empty list with no search; a search with no
		// hits clears it instead.
		if (FilteredItems.Count == 0 && string.IsNullOrEmpty(SearchText))
		{
			if (CurrentCollectionID == CallerCheck.anw(1061127153))
			{
				EmptyModel = new valtara.CustomView.EmptyView.EmptyGridModel(StringExtensions.Translate(CallerCheck.anw(1061139517)), StringExtensions.Translate(CallerCheck.anw(1061139947)), CallerCheck.anw(1061098151));
			}
			else
			{
				EmptyModel = new valtara.CustomView.EmptyView.EmptyGridModel(StringExtensions.Translate(CallerCheck.anw(1061139485)), StringExtensions.Translate(CallerCheck.anw(1061139889)), CallerCheck.anw(1061098151));
			}
		}
		else
		{
			EmptyModel = null;
		}
	}

	/// <summary>
	/// Lowercases both sides for a case-insensitive contains test on the first book's name,
	/// publisher, author and category. A hit in any one of them matches.
	/// </summary>
	private bool MatchesSearch(BookShelfItem item)
	{
		string search = SearchText.ToLower();
		if (!item.Books.FirstOrDefault().BookName.ToLower().Contains(search) && !item.Books.FirstOrDefault().PublisherName.ToLower().Contains(search) && !item.Books.FirstOrDefault().BookAuthor.ToLower().Contains(search))
		{
			return item.Books.FirstOrDefault().CategoryName.ToLower().Contains(search);
		}
		return true;
	}

	private BookShelfItem ApplyShelfMode(BookShelfItem item)
	{
		// Mutates the entry and returns the same instance for use in Select.
		item.ShelfMode = ShelfMode;
		return item;
	}

	private bool IsInSeriesItems(BookShelfItem item)
	{
		return SeriesItems.Any((BookShelfItem series) => series.IsSelected && series.Books.Any((valtara.Business.MyBook.Model.Book book) => book.BookID == item.Tag));
	}

	private bool IsInFilteredItems(BookShelfItem item)
	{
		return FilteredItems.Any((BookShelfItem filtered) => filtered.IsSelected && filtered.Books.Any((valtara.Business.MyBook.Model.Book book) => book.BookID == item.Tag));
	}
}
