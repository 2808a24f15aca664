/*
 * Two reader helpers. ThemeMenuBuilder fills a context menu with a disabled header, a separator
 * and four reading themes, then opens it at the given button. ReaderState2 looks up a book through
 * the account provider in its constructor. From the book and the current user's settings it
 * derives storage paths, the starting page and its pack chunk, and the view settings. After
 * construction its properties are plain storage, except BookKey.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using App.Views;

internal sealed class ThemeMenuBuilder
{
    public ThemeMenuBuilder()
    {
    }

    public static void BuildThemeMenu(System.Windows.Controls.ContextMenu arrowContextMenu, System.Windows.Controls.Button arrowButton, ReadingTheme colorMode, System.Windows.RoutedEventHandler theme_Clicked)
    {
        // FindResource throws if the style key is missing from the application resources.
        arrowContextMenu.Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("contextMenuStyle");
        // Existing items are cleared so repeated calls rebuild the menu instead of appending to
        // it.
        arrowContextMenu.Items.Clear();
        var itemstyle = (System.Windows.Style)System.Windows.Application.Current.FindResource("contextMenuItemStyle");

        var label = new System.Windows.Controls.MenuItem();
        label.Header = StringExtensions.Translate("DEFAULT");
        label.IsEnabled = false;
        var separator = new System.Windows.Controls.Separator();

        arrowContextMenu.Items.Add(label);
        arrowContextMenu.Items.Add(separator);

        List<ReadingTheme> BackColorItems = new List<ReadingTheme>();

        BackColorItems.Add(ReadingTheme.normal);
        BackColorItems.Add(ReadingTheme.sepia);
        BackColorItems.Add(ReadingTheme.night);
        BackColorItems.Add(ReadingTheme.dark);
        foreach (var item in BackColorItems)
        {
            var menuItem = new System.Windows.Controls.MenuItem();

            menuItem.Header = StringExtensions.Translate(item.ToString());
            // Every theme item shares theme_Clicked, so the handler has to tell the items apart by
            // its sender.
            menuItem.Click += theme_Clicked;
            menuItem.Style = itemstyle;
            AppUtilities.ApplyIconForHeader(menuItem, StringExtensions.Translate(colorMode.ToString()));

            arrowContextMenu.Items.Add(menuItem);
        }
        // The placement target is set before IsOpen so the menu opens anchored to the button.
        arrowContextMenu.PlacementTarget = arrowButton;
        arrowContextMenu.IsOpen = true;
    }
}

public sealed class ReaderState2
{
    private PageDirection _currentReadMode;
    private bool _doublePageMode;
    private FitMode _fitMode;
    private ReadingTheme _currentTheme;
    private bool _isFullScreen;
    private bool _isTransitionEnabled;
    private string _bookFolder;
    private string _filePath;
    private string _suffix;
    private int _bookId;
    private int _currentPageIndex;
    private int _pageGroup;
    private int _pageCount;
    private int _packSize;
    private int _revision;
    private string _cacheRoot;
    private string _savedPosition;
    private bool _isPositionRestored;
    private valtara.Business.MyBook.Model.Book _currentBook;

    public ReaderState2(string myBookTitle, bool newLastPage = false)
    {
        IAsyncOperations _settingService = ServiceRegistry.GetHostProvider();
        IBookRepository _booksDataProvider = ServiceRegistry.GetAccountProvider();

        // The constructor argument is the repository key passed to GetBook. A null result fails on
        // the next line, as does a BookID that int.Parse cannot read.
        CurrentBook = _booksDataProvider.GetBook(myBookTitle);
        Revision = int.Parse(CurrentBook.BookID) - CurrentBook.BookIDOffset;

        // Left-pads the revision to ten digits; for example, BookID "1500" with offset 266 gives
        // 1234 and the suffix "0000001234".
        var orderBook = "0000000000" + Revision.ToString();
        var last10BookId = orderBook.Substring(orderBook.Length - 10, 10);
        // The book folder is <encoded database path>\<user name>\<BookID>, and pages unpack into a
        // subfolder named by the suffix.
        var book_base_path = AppPaths.GetEncodedDatabasePath() + @"\" + _settingService.GetCurrentUser().UserName + @"\" + CurrentBook.BookID;
        var book_unpack_path = book_base_path + @"\" + last10BookId;
        // An available alternate of type "doc" (case-sensitive) supplies the page count, pack size
        // and saved position in place of the main file's.
        if (CurrentBook.AlterIsAvailable && CurrentBook.AlterFileType.Equals("doc"))
        {
            PageCount = CurrentBook.AlterPageCount;
            PackSize = CurrentBook.AlterPackSize;
            SavedPosition = CurrentBook.LastOpenDateAlter;
        }
        else
        {
            PageCount = CurrentBook.PageCount;
            PackSize = CurrentBook.PackSize;
            SavedPosition = CurrentBook.LastOpenDate;
        }
        // A page outside 1..PageCount is reset to 1; for example, 0 or 250 in a 200-page book both
        // become 1.
        if (CurrentBook.CurrentPage > PageCount || CurrentBook.CurrentPage <= 0) CurrentBook.CurrentPage = 1;
        var lastLastOpenDate = string.IsNullOrEmpty(SavedPosition) || SavedPosition.Equals("");
        IsPositionRestored = newLastPage;
        // With no saved position, or when newLastPage is set, reading starts at index 0, or at
        // PageCount - 1 (199 for 200 pages) for inverted books. Otherwise it starts at CurrentPage
        // - 1.
        if (IsPositionRestored || lastLastOpenDate)
            CurrentPageIndex = CurrentBook.IsInvertReadDirection ? PageCount - 1 : 0;
        else
            CurrentPageIndex = CurrentBook.CurrentPage - 1;

        CurrentBook.CurrentPage = CurrentPageIndex + 1;
        // Integer division gives the pack holding the page; for example, index 45 with pack size
        // 20 is pack 2. A pack size of 0 throws.
        var packChunk = CurrentPageIndex / PackSize;
        FilePath = book_unpack_path;
        BookFolder = book_base_path;
        // PageCount is replaced by the repository's count only after the clamp and the start index
        // above have used the earlier value.
        PageCount = ServiceRegistry.GetAccountProvider().GetPageCount(CurrentBook);
        PageGroup = packChunk;
        Suffix = last10BookId;

        // Vertical books always get vertical mode with no double pages; for other books the user's
        // settings decide.
        CurrentReadMode = !CurrentBook.IsVerticalReadDirection && _settingService.GetCurrentUser().IsVerticalScroll != 1
            ? PageDirection.Horizontal : PageDirection.Vertical;
        DoublePageMode = !CurrentBook.IsVerticalReadDirection && _settingService.GetCurrentUser().DoublePageMode == 1;
        fitMode = FitModeConverter.FromFitModeIndex(_settingService.GetCurrentUser().IsPdfFitWidthMode);
        IsFullScreen = _settingService.GetCurrentUser().isFullScreenMode == 1;

        // This override comes after the user's fit mode is applied, so vertical books always fit
        // width.
        if (CurrentBook.IsVerticalReadDirection == true)
            fitMode = FitMode.fit_width;
        CurrentTheme = ThemeHelper.ParseThemeInvariant(_settingService.GetCurrentUser().ColorMode);
        IsTransitionEnabled = _settingService.GetCurrentUser().EnableReaderTransition == 1;
        CurrentBook = CurrentBook;

    }

    public PageDirection CurrentReadMode
    {
        get => _currentReadMode;
        set => _currentReadMode = value;
    }
    public bool DoublePageMode
    {
        get => _doublePageMode;
        set => _doublePageMode = value;
    }
    public FitMode fitMode
    {
        get => _fitMode;
        set => _fitMode = value;
    }
    public ReadingTheme CurrentTheme
    {
        get => _currentTheme;
        set => _currentTheme = value;
    }
    public bool IsFullScreen
    {
        get => _isFullScreen;
        set => _isFullScreen = value;
    }
    public bool IsTransitionEnabled
    {
        get => _isTransitionEnabled;
        set => _isTransitionEnabled = value;
    }
    public string BookFolder
    {
        get => _bookFolder;
        set => _bookFolder = value;
    }
    public string FilePath
    {
        get => _filePath;
        set => _filePath = value;
    }
    public string Suffix
    {
        get => _suffix;
        set => _suffix = value;
    }
    public int BookId
    {
        get => _bookId;
        set => _bookId = value;
    }
    public int CurrentPageIndex
    {
        get => _currentPageIndex;
        set => _currentPageIndex = value;
    }
    public int PageGroup
    {
        get => _pageGroup;
        set => _pageGroup = value;
    }
    public int PageCount
    {
        get => _pageCount;
        set => _pageCount = value;
    }
    public int PackSize
    {
        get => _packSize;
        set => _packSize = value;
    }
    public int Revision
    {
        get => _revision;
        set => _revision = value;
    }
    public string CacheRoot
    {
        get => _cacheRoot;
        set => _cacheRoot = value;
    }
    public string SavedPosition
    {
        get => _savedPosition;
        set => _savedPosition = value;
    }
    public bool IsPositionRestored
    {
        get => _isPositionRestored;
        set => _isPositionRestored = value;
    }
    public string BookKey
    {
        // Computed on each read by running the book script; the result is not stored.
        get => ScriptRunner.RunBookScript(CurrentBook);
    }

    public valtara.Business.MyBook.Model.Book CurrentBook
    {
        get => _currentBook;
        set => _currentBook = value;
    }
}
