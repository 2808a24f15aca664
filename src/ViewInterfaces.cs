/*
 * Declares WPF-facing view contracts for the book list and the reader. IPageListView supplies
 * message, error and list-binding members, which IBookView and IReaderControl inherit. IReaderView
 * covers page navigation, theme and font for a book. IFlipViewReader holds the flip view's layout
 * state as settable properties and is linked to an IReaderControl through InitializeView.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using valtara.Business.MyBook.Model;
using App.Views;

public interface IPageListView
{
    void ShowMessage(string message);
    void ShowError(string message);
    /// <summary>
    /// Binds a System.Windows.Controls ListBox, so every implementation depends on WPF.
    /// </summary>
    void BindList(ListBox listBox, string source);
}

public interface IBookView : IPageListView
{
    void ShowBook(Book book);
    void ShowBookTitle(string title);
    void ShowBookStatus(string status);
    void ShowBookList(List<BookItem> books);
    void UpdateBookList(List<BookItem> books);
    void ShowBookError(Book book, System.Exception error);
    bool IsClosing { get; }
    void ShowLoading();
    void HideWebPanel();
    void ShowFirstNotice();
    void ShowSecondNotice();
    /// <summary>
    /// These reads are async; they return the ratio and scroll position as double and the page as
    /// int.
    /// </summary>
    Task<double> ReadPageRatioAsync();
    Task<double> ReadScrollTopAsync();
    Task<int> ReadCurrentPageAsync();
}

internal interface IReaderView
{
    /// <summary>
    /// CurrentPage and TotalPage are settable, so callers can write them directly as well as
    /// calling GoToPage.
    /// </summary>
    int CurrentPage { get; set; }

    int TotalPage { get; set; }

    void ShowPage(ViewerOptions options);
    void LoadBook(Book book);
    void SaveBookLocally(Book book);
    void RefreshLibrary();
    string GetPageText(int page);
    ViewerOptions FindPage(string key, bool exact);
    void GoToPage(int page);
    void SaveTheme(string theme);
    void SetFontSize(int size);

    ReadingTheme CurrentTheme { get; set; }

    Task<object> LoadPageAsync(bool forward);
    void SetPageVisible(int page, bool visible);
    void BindPage(ViewerOptions options, IBookView view);
    void ResetView();
    void GoToBookmark(string bookmark);
}

internal interface IReaderControl : IPageListView
{
    void Initialize();
    void ResizeView(double width, double height);
    void JumpToPage(int page);
    void ShowToolbar();
    void HideToolbar();
    void OpenBook(Book book);
    void CloseReader();
    void ResetReader();
    /// <summary>
    /// SetBookmarks is overloaded on List&lt;string&gt; and List&lt;BookItem&gt;, so a bare null
    /// argument is ambiguous and will not compile without a cast.
    /// </summary>
    void SetBookmarks(List<string> bookmarks);
    void SetPageVisibleState(int page, bool visible);
    void ShowFilters(List<string> filters);
    void SetLabels(string title, string subtitle);
    void SetLabelsVisible(string title, string subtitle, bool visible);
    void SetBookmarks(List<BookItem> books);
}

/// <summary>
/// Inherits WPF.FlipView.FlipviewPageChangeCallback, so implementers must also provide that
/// interface's members.
/// </summary>
internal interface IFlipViewReader : WPF.FlipView.FlipviewPageChangeCallback
{
    ReadingTheme CurrentTheme { get; set; }

    PageDirection CurrentReadMode { get; set; }

    /// <summary>
    /// Fit state is exposed both through the isFitWidthMode and fitMode properties and through
    /// SetFitWidth and SetFitMode.
    /// </summary>
    bool isFitWidthMode { get; set; }

    FitMode fitMode { get; set; }

    /// <summary>
    /// Replacing either collection through its setter raises no CollectionChanged event; only edits
    /// to a collection instance raise it.
    /// </summary>
    ObservableCollection<PageImageModel> Pages { get; set; }

    ObservableCollection<PageImageModel> VerticalPage { get; set; }

    bool IsDoublePageMode { get; set; }

    /// <summary>
    /// The current page can be reached through the currentPage property, SetCurrentPage,
    /// GetCurrentPage, GoToPage and SetPageIndex.
    /// </summary>
    int currentPage { get; set; }

    int totalPages { get; set; }

    bool isEnableTransition { get; set; }

    bool IsHideChangeChapterButton { get; set; }

    /// <summary>
    /// Takes both the state and the control, while LoadPagesAsync takes only the state.
    /// </summary>
    void InitializeView(ReaderState2 state, IReaderControl control);
    Task LoadPagesAsync(ReaderState2 state);
    void SetCurrentPage(int page);
    void Refresh();
    void UpdateLayout();
    void UpdatePageSizes();
    void UpdateVisiblePageSizes();
    void SetLayout(bool doublePage, int page, bool animate);
    void SetZoom(int zoom);
    void SetFitMode(FitMode mode);
    void SetViewportSize(double width, double height);
    void SetFitWidth(bool fitWidth);
    void SetTransitionTime(int milliseconds);
    void GoToPage(int page);
    bool CanNavigate(bool forward);
    void SetPageIndex(int index);
    void CloseDocument();
    int GetCurrentPage();
    bool IsVerticalMode();
    bool IsFullScreenMode();
    bool IsZoomed();
    void ToggleMenuBar();
    bool IsMenuBarVisible();
    void SetDisplayScale(int scale);
    void Rotate();
    void AddBookmark();
    void ToggleDoublePageMode();
    void SelectPages(ICollection<int> pages, int start, int count);
    void SetTransitionEnabled(bool enabled);
    void RefreshChapterButton();
    void ReloadPages();
}
