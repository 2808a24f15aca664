/*
 * Backs a paged, searchable WPF list of cloud books. Search results from the cloud service are
 * wrapped as BookItemViewModel entries in CloudList, and PropertyChanged notifications update the
 * bound view. A search fills page PageNo, LoadMoreAsync fetches the next page, and a trailing item
 * built with the parameterless constructor marks that more books remain. After each page, books
 * the path resolver does not yet hold are downloaded, and UpdateBookState refreshes the thumbnails
 * of the items that contain them. The reload and clear methods call the service, empty CloudList,
 * reset PageNo to 1 and search again.
 */
using App.Views;
using valtara.Business;
using valtara.Business.MyBook.Model;
using valtara.Business.MyCloud.Model;
using valtara.CustomView.EmptyView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

internal sealed class BookListViewModel : INotifyPropertyChanged
{
    ICloudService _cloudService = ServiceRegistry.GetDialogService();

    BookPathResolver _bookService = ServiceRegistry.GetSessionCache();

    IBookRepository _bookRepository = ServiceRegistry.GetAccountProvider();

    IAsyncOperations _settings = ServiceRegistry.GetHostProvider();

    /// <summary>
    /// Backing value for isShowLoading; assigning this field directly raises no notification.
    /// </summary>
    public bool LoadingVisible;

    public static int PageSize = 80;

    /// <summary>
    /// One-based number of the last page fetched; SearchBooksAsync reads it as is and LoadMoreAsync
    /// requests the page after it.
    /// </summary>
    int _pageNo = 1;

    /// <summary>
    /// Total reported by the server, compared with CountListedBooks to decide whether a trailing
    /// "more" item is needed.
    /// </summary>
    int _totalBookCount;

    bool _isSeriesMode;

    ObservableCollection<BookItemViewModel> _cloudList;

    ObservableCollection<BookItemViewModel> _subBookList;

    /// <summary>
    /// Default summary text; every reset path writes this same string back.
    /// </summary>
    string _resultSearch = string.Format("All {0}", StringExtensions.Translate(UStr.office()));

    EmptyGridModel _emptyModel;

    string _sortBookByTitle;

    public event PropertyChangedEventHandler PropertyChanged;

    public bool isShowLoading
    {
        get => LoadingVisible; set
        {
            LoadingVisible = value;
            RaisePropertyChanged("isShowLoading");
        }
    }

    public int PageNo
    {
        // PageNo and TotalBookCount raise no change notification, so the view is not told when
        // they change.
        get => _pageNo; set => _pageNo = value;
    }

    public int TotalBookCount { get => _totalBookCount; set => _totalBookCount = value; }

    public bool IsSeriesMode
    {
        get => _isSeriesMode;
        set
        {
            // Skips the notification when the value is unchanged.
            if (_isSeriesMode == value)
                return;

            _isSeriesMode = value;
            RaisePropertyChanged("IsSeriesMode");
        }
    }

    public EmptyGridModel EmptyModel
    {
        get => _emptyModel;
        set
        {
            _emptyModel = value;
            RaisePropertyChanged("EmptyModel");
        }
    }

    public ObservableCollection<BookItemViewModel> CloudList
    {
        get => _cloudList;
        set
        {
            _cloudList = value;
            RaisePropertyChanged(nameof(CloudList));
        }
    }

    public ObservableCollection<BookItemViewModel> SubBookList
    {
        get => _subBookList;
        set
        {
            _subBookList = value;
            RaisePropertyChanged(nameof(SubBookList));
        }
    }

    public string ResultSearch
    {
        get => _resultSearch;
        set
        {
            _resultSearch = value;
            RaisePropertyChanged(nameof(ResultSearch));
        }
    }

    public string SortBookByTitle
    {
        get => _sortBookByTitle;
        set
        {
            if (_sortBookByTitle == value)
                return;
            _sortBookByTitle = value;
            RaisePropertyChanged("SortBookByTitle");
        }
    }

    public BookListViewModel()
    {
        _cloudList = new ObservableCollection<BookItemViewModel>();
        _subBookList = new ObservableCollection<BookItemViewModel>();
        // Runs before any handler can subscribe, so this first assignment is not observed by the
        // view.
        SortBookByTitle = StringExtensions.Translate(_cloudService.GetSortOrder());
    }

    /// <summary>
    /// Counts the books inside every item's BookList whose SeriesName differs from "" (a null
    /// SeriesName also counts). For example, items holding 2 books, 1 book and a null list give 3;
    /// with TotalBookCount 5, one more page is still expected.
    /// </summary>
    int CountListedBooks()
    {
        int num = 0;
        for (int i = 0; i < CloudList.Count; i++)
        {

            if (CloudList[i].BookList != null)
            {
                for (int j = 0; j < CloudList[i].BookList.Length; j++)
                {
                    if (CloudList[i].BookList[j].SeriesName != "")
                    {
                        num++;
                    }
                }
            }
        }
        return num;
    }

    #region Method

    /// <summary>
    /// Appends to CloudList without clearing it, so callers that want a fresh list clear it and set
    /// PageNo to 1 first. Being async void, callers cannot await it.
    /// </summary>
    public async void SearchBooksAsync(string searchText)
    {
        int no = PageNo;

        FluentResults.Result<CloudResult> res = await _cloudService.SearchAsync(no, searchText);

        // Hides the loader as soon as any response arrives, whether it succeeded or failed.
        SetLoading(false);

        if (!res.IsSuccess)
        {
            TotalBookCount = 0;

            // Only the first error is examined; it is cast to Failure, and its Message selects one
            // of the branches below.
            Failure _Failure = (Failure)res.Errors[0];

            // These two message values hand control to the main window, which must be a
            // MainWindow2 for the cast to succeed.
            if (_Failure.Message == "D17" || _Failure.Message == "D18")
            {
                ((MainWindow2)System.Windows.Application.Current.MainWindow).NavigateAndShowDialog();
            }
            else if (_Failure.Message == "D7")
            {
                ResultSearch = string.Format("All {0}", StringExtensions.Translate(UStr.office()));

                // With no search text, the empty state reads as "no books"; with text, it reads as
                // "no results".
                if (string.IsNullOrEmpty(searchText))
                {
                    EmptyModel = new EmptyGridModel((StringExtensions.Translate(Lang.No_book_title)), StringExtensions.Translate(Lang.Search_no_book_found), FontType.NoBook);
                }
                else
                {
                    EmptyModel = new EmptyGridModel(StringExtensions.Translate(Lang.No_result_title), StringExtensions.Translate((Lang.No_result_message)), FontType.Warning);
                }

            }
            else if (!ConnectionChecker.IsConnected())
            {
                EmptyModel = new EmptyGridModel(StringExtensions.Translate((Lang.No_connection)), StringExtensions.Translate((string.Empty)), FontType.Warning);
            }
            else
            {
                EmptyModel = new EmptyGridModel(StringExtensions.Translate((Lang.Error_title)), _Failure.Message, FontType.Warning);
            }
        }
        else
        {
            if (res.Value != null)
            {
                if (string.IsNullOrEmpty(searchText))
                {
                    ResultSearch = string.Format(Lang.All_0_count_1, StringExtensions.Translate(UStr.office()), res.Value.TotalBookCount);
                }
                else
                {
                    // The format takes three arguments: the translated search label, the query and
                    // the total count.
                    ResultSearch = string.Format(Lang.All_0_results_1, StringExtensions.Translate(Lang.Search_8__), searchText, res.Value.TotalBookCount);
                }

                foreach (TitleList item in res.Value.TitleList)
                {
                    BookItemViewModel _CloudBook = new BookItemViewModel(item);
                    CloudList.Add(_CloudBook);
                }

                TotalBookCount = res.Value.TotalBookCount;

                // Not awaited, so downloads proceed in the background while this method continues.
                CheckBooksAsync();

                EmptyModel = null;

                // Appends the "more" item only while fewer books are listed than the server total.
                if (CountListedBooks() < TotalBookCount)
                {
                    _cloudList.Add(new BookItemViewModel());
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Reuses the same collection instance, so bindings to SubBookList stay attached.
    /// </summary>
    public void SetSubBooks(Book[] books)
    {
        _subBookList.Clear();
        foreach (Book item in books)
        {
            _subBookList.Add(new BookItemViewModel(item));
        }
    }

    public void UpdateBookState(string bookID)
    {
        foreach (var item in CloudList)
        {
            if (item.BookList != null)
                foreach (var s in item.BookList)
                {
                    if (s.BookID == bookID)
                    {
                        // Items with several books show three thumbnails, so all three paths are
                        // refreshed.
                        if (item.BookList.Length > 1)
                        {
                            item.RaisePropertyChanged(nameof(BookItemViewModel.ThumbPath));
                            item.RaisePropertyChanged(nameof(BookItemViewModel.ThumbPathTwo));
                            item.RaisePropertyChanged(nameof(BookItemViewModel.ThumbPathThree));
                        }
                        else
                        {
                            item.RaisePropertyChanged(nameof(BookItemViewModel.ThumbPath));
                        }
                        // Leaves only the inner loop, so other items containing the same ID are
                        // refreshed as well.
                        break;
                    }
                }
        }
    }

    public void NotifyCloudListChanged()
    {
        RaisePropertyChanged(nameof(CloudList));
    }

    public async void LoadMoreAsync(string searchTextx)
    {
        // Same condition that appended the trailing "more" item, so when it holds, the last entry
        // is that item.
        if (CountListedBooks() < TotalBookCount)
        {
            int nextPage = PageNo + 1;

            FluentResults.Result<CloudResult> res = await _cloudService.SearchAsync(nextPage, searchTextx);

            if (res.IsSuccess)
            {
                if (CloudList.Count > 0)
                {
                    // Drops the trailing "more" item before the new page is appended.
                    CloudList.RemoveAt(CloudList.Count - 1);
                }

                foreach (TitleList item in res.Value.TitleList)
                {
                    BookItemViewModel _CloudBook = new BookItemViewModel(item);
                    CloudList.Add(_CloudBook);
                }

                RaisePropertyChanged(nameof(CloudList));

                // Advanced only after a successful fetch, so a failed page is requested again on
                // the next call.
                PageNo++;

                CheckBooksAsync();

                EmptyModel = null;

                if (CountListedBooks() < TotalBookCount)
                {
                    _cloudList.Add(new BookItemViewModel());
                }
            }
            else
            {
                string msg = ((Failure)res.Errors[0]).Message;
            }
        }
    }

    /// <summary>
    /// Starts a download for every book the path resolver lacks and waits for all of them together.
    /// </summary>
    public async void CheckBooksAsync()
    {
        List<Task> tasks = new List<Task>();
        // Iterates over a copy because the list can change while the downloads run.
        foreach (BookItemViewModel item in CloudList.ToList())
        {
            if (item.BookList != null && item.BookList.Length != 0)
            {
                foreach (Book book in item.BookList)
                {
                    if (!_bookService.HasBook(book))
                    {
                        tasks.Add(RefreshBookStatusAsync(book));
                    }
                }
            }
        }

        try
        {
            await Task.WhenAll(tasks);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Downloads the item's missing books one at a time, each awaited before the next starts.
    /// </summary>
    public async void LoadSubBooksAsync(BookItemViewModel b)
    {
        if (b.BookList != null)
        {
            foreach (Book item in b.BookList)
            {
                if (!_bookService.HasBook(item))
                {
                    await RefreshBookStatusAsync(item);
                }
            }
        }
    }

    /// <summary>
    /// Sends the IDs of every listed book to the service, then rebuilds the list from page 1.
    /// </summary>
    public async void ReloadCloudAsync()
    {
        SetLoading(true);

        List<int> bookIDs = new List<int>();
        foreach (BookItemViewModel item in CloudList.ToArray())
        {
            if (item.BookList != null)
            {
                foreach (Book book in item.BookList)
                {
                    // Every BookID must parse as an int; int.Parse throws otherwise.
                    bookIDs.Add(int.Parse(book.BookID));
                }
            }
        }

        if (bookIDs.Count > 0)
        {
            FluentResults.Result res = await _cloudService.RemoveAsync(bookIDs.ToArray());

            if (res.IsSuccess)
            {
                CloudList.Clear();

                ResultSearch = string.Format("All {0}", StringExtensions.Translate(UStr.office()));

                PageNo = 1;

                // Not awaited, so the SetLoading(false) below runs at once; SearchBooksAsync also
                // turns off the loader when its own response arrives.
                SearchBooksAsync(string.Empty);
            }
        }

        SetLoading(false);
    }

    /// <summary>
    /// Downloads one book and refreshes the matching items only when the returned string equals
    /// that book's ID.
    /// </summary>
    public async Task RefreshBookStatusAsync(Book item)
    {
        FluentResults.Result<string> pid = await _bookService.DownloadAsync(item);

        if (pid.IsSuccess)
        {
            string s_pid = pid.Value;
            if (item.BookID == s_pid)
            {
                UpdateBookState(pid.Value);
            }
        }
    }

    /// <summary>
    /// Same flow as ReloadCloudAsync, limited to the books of one item and without the loading
    /// indicator.
    /// </summary>
    public async void ReloadSeriesAsync(BookItemViewModel b)
    {
        if (b.BookList != null)
        {
            List<int> bookIDs = new List<int>();
            foreach (Book item in b.BookList)
            {
                bookIDs.Add(int.Parse(item.BookID));
            }

            if (bookIDs.Count > 0)
            {
                FluentResults.Result res = await _cloudService.RemoveAsync(bookIDs.ToArray());

                if (res.IsSuccess)
                {
                    CloudList.Clear();

                    ResultSearch = string.Format("All {0}", StringExtensions.Translate(UStr.office()));

                    PageNo = 1;

                    SearchBooksAsync(string.Empty);
                }
            }
        }
    }

    private void UpdateResultSummary()
    {
        if (CloudList.Count == 0)
        {
            ResultSearch = string.Format("All {0}", StringExtensions.Translate(UStr.office()));
            EmptyModel = new EmptyGridModel(StringExtensions.Translate(Lang.No_book_title), StringExtensions.Translate(Lang.Search_no_book_found), FontType.NoBook);
            return;
        }

        ResultSearch = string.Format(Lang.All_0_count_1, StringExtensions.Translate(UStr.office()), TotalBookCount);
    }

    public async void ClearAndReloadAsync()
    {
        SetLoading(true);

        List<int> bookIDs = new List<int>();

        // Passes -1 with an empty ID array. On success, the repository is reset before the list is
        // cleared and reloaded.
        FluentResults.Result res = await _cloudService.ArchiveAsync(-1, bookIDs.ToArray());

        if (res.IsSuccess)
        {
            _bookRepository.ResetBooks(true);

            ResultSearch = string.Format("All {0}", StringExtensions.Translate(UStr.office()));

            CloudList.Clear();

            PageNo = 1;

            SearchBooksAsync(string.Empty);
        }

        SetLoading(false);
    }

    private void RaisePropertyChanged(string propertyName)
    {
        // Handlers are invoked only when at least one is subscribed.
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public void SetLoading(bool visible)
    {
        isShowLoading = visible;
        RaisePropertyChanged("isShowLoading");
    }

    private void ApplySortOrder(string sortType)
    {
        // A null or empty sort type leaves both the stored setting and the label unchanged.
        if (!string.IsNullOrEmpty(sortType))
        {
            string order = sortType;
            _settings.SetSortMyCloudAsync(order);
            SortBookByTitle = StringExtensions.Translate(order);
        }
    }

    public void ChangeSortOrder(string sortType)
    {
        ApplySortOrder(sortType);
        // Always forwarded to the cloud service, even when ApplySortOrder ignored an empty value.
        _cloudService.SetSortOrder(sortType);
    }
}
