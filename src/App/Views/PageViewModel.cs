/*
 * Lays out, renders and tracks the pages of a book made of one or more packed document files, and
 * saves the reader's position, bookmarks and display settings. InitializeView takes a ReaderState2
 * and a host, fills Pages with one empty model per displayed page (a spread in double-page mode),
 * then measures pages and starts loading the table of contents and structure. SetLayout and the
 * page-move handlers hand a page index to mainWorker; when it finishes, OnRenderCompleted starts
 * nextWorker and previousWorker on the neighbours and starts any queued pendingPage. All native
 * document access goes through GetDocumentHandle under the static syncRoot lock. sessionVersion
 * and isClosed let renders still running on a worker drop their result after CloseDocument, and
 * renderVersion marks bitmaps stale after a forced re-render.
 */
using valtara.Business.MyBook.Model;
using valtara.Business.ReadingStats;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Application = System.Windows.Application;

namespace App.Views;

/// <summary>
/// One instance serves one open book at a time and is rebuilt in place through CloseDocument
/// followed by InitializeView.
/// </summary>
internal sealed class PageViewModel :
  NotifyingModel,
  IFlipViewReader,
  WPF.FlipView.FlipviewPageChangeCallback
{
  /// <summary>
  /// Fed one-based source page numbers from ToTrackerPage; kept across InitializeView so a rebuild
  /// realigns it instead of starting its counts over.
  /// </summary>
  private PdfPageScrollTracker pageTracker;
  /// <summary>
  /// True only inside SetCurrentPage, so the currentPage setter realigns the tracker instead of
  /// reporting a page move.
  /// </summary>
  private bool isRealigning;
  private ObservableCollection<PageImageModel> pages;
  /// <summary>
  /// Reverse-order copy of Pages holding the same PageImageModel instances, so bitmap and size
  /// updates show in both; null unless the book reads inverted.
  /// </summary>
  private ObservableCollection<PageImageModel> reversedPages;
  public BookState BookSession;
  private FitMode fitModeValue;
  private bool isDoublePageMode;
  private bool isInvertDirection;
  private bool hasPromptedEnd;
  private bool hasPromptedFinish;
  private ReaderState2 readerState;
  public IReaderControl ViewHost;
  private ModelImporter structureModel;
  private int rotation;
  private bool isRotatedSideways;
  private bool hasToc;
  private bool hasStruct;
  /// <summary>
  /// One-based copy of currentPage, written by the currentPage setter.
  /// </summary>
  private int sliderLabel;
  private bool isFullScreenValue;
  private ReadingTheme currentTheme;
  private string bookName;
  /// <summary>
  /// Percentage added to 100 when ComputePageSize scales against the window; Refresh and
  /// UpdateLayout move it in steps of 5 above zero and 2 below.
  /// </summary>
  private int zoomPercent;
  private int displayScale;
  private bool isFitWidth;
  /// <summary>
  /// Title of the book whose sizes pageSizeCache holds; a different title empties the cache.
  /// </summary>
  private string sizeCacheFolder;
  /// <summary>
  /// Set before the file is read, so a failed or missing file is not read again for the same book.
  /// </summary>
  private bool sizeCacheLoaded;
  /// <summary>
  /// Set when GetPageSize adds an entry; SaveSizeCache writes only while this is true.
  /// </summary>
  private bool sizeCacheDirty;
  /// <summary>
  /// Incremented by SetLayout when a re-render is forced; each bitmap stores the value it was
  /// rendered under, and any other value makes it stale. Volatile because worker threads read it.
  /// </summary>
  private volatile int renderVersion;
  private bool isClosed;
  /// <summary>
  /// Incremented on every CloseDocument; a render captures it under syncRoot and discards its work
  /// once it changes.
  /// </summary>
  private int sessionVersion;
  /// <summary>
  /// Stops SetTransitionEnabled from re-entering itself, for example through property-change
  /// handlers fired when a bitmap is cleared.
  /// </summary>
  private bool isReleasing;
  private IAsyncOperations settings = ServiceRegistry.GetHostProvider();
  private IBookRepository repository = ServiceRegistry.GetAccountProvider();
  private PageRenderer renderer = new PageRenderer();
  /// <summary>
  /// These four sizes stay at 200 until SetViewportSize supplies the real viewport; ComputePageSize
  /// falls back to pageWidth and pageHeight when a page size is invalid.
  /// </summary>
  private double originalWindowHeight = 200.0;
  private double originalWindowWidth = 200.0;
  private double pageHeight = 200.0;
  private double pageWidth = 200.0;
  /// <summary>
  /// mainWorker renders the requested page; nextWorker and previousWorker prefetch its neighbours
  /// once it completes.
  /// </summary>
  private ProgressWorker mainWorker = new ProgressWorker();
  private ProgressWorker nextWorker = new ProgressWorker();
  private ProgressWorker previousWorker = new ProgressWorker();
  /// <summary>
  /// -1 means no request is queued; otherwise the page SetLayout asked for while workers were busy.
  /// </summary>
  private int pendingPage = -1;
  private PdfToc[] tocEntries = new PdfToc[0];
  private List<StatusMessageBuilder> structureEntries = new List<StatusMessageBuilder>();
  private bool isLoadingValue = true;
  private bool isTransitionEnabled = true;
  private bool isMenuBarVisible = true;
  private PageDirection readMode = PageDirection.Vertical;
  private readonly int maxZoom = 150;
  private readonly int minZoom = -60;
  private bool hideChapterButton = true;
  /// <summary>
  /// Keyed by source page index, holding page sizes as returned by the renderer; only sizes with
  /// both sides positive are stored.
  /// </summary>
  private readonly Dictionary<int, Point2D> pageSizeCache = new Dictionary<int, Point2D>();
  /// <summary>
  /// NaN never equals any value, so the first UpdateViewSize always resizes the host.
  /// </summary>
  private double lastViewWidth = double.NaN;
  private double lastViewHeight = double.NaN;
  /// <summary>
  /// Static, so it is shared by every instance; it guards isClosed, sessionVersion and all native
  /// document calls.
  /// </summary>
  private static readonly object syncRoot = new object();

  /// <summary>
  /// All three workers share the same handlers; OnRenderCompleted tells them apart by the sender.
  /// </summary>
  public PageViewModel()
  {
    BookSession = new BookState();
    Pages = new ObservableCollection<PageImageModel>();
    // Installs the empty handle map that OpenDocumentHandle fills and CloseDocument empties.
    BookSession.Handles(new Dictionary<int, BookState.PageHandle>());
    mainWorker.WorkerSupportsCancellation = true;
    mainWorker.DoWork += OnRenderPage;
    mainWorker.RunWorkerCompleted += OnRenderCompleted;
    nextWorker.WorkerSupportsCancellation = true;
    nextWorker.DoWork += OnRenderPage;
    nextWorker.RunWorkerCompleted += OnRenderCompleted;
    previousWorker.WorkerSupportsCancellation = true;
    previousWorker.DoWork += OnRenderPage;
    previousWorker.RunWorkerCompleted += OnRenderCompleted;
  }

  public ObservableCollection<PageImageModel> Pages
  {
    get => pages;
    set => pages = value;
  }

  /// <summary>
  /// In vertical mode with an inverted book the reversed list is bound, so the last page appears
  /// first; the setter ignores its value.
  /// </summary>
  public ObservableCollection<PageImageModel> VerticalPage
  {
    get
    {
      return (CurrentReadMode == PageDirection.Vertical && isInvertDirection && reversedPages != null) ? reversedPages : Pages;
    }
    set { }
  }

  /// <summary>
  /// Double-page mode always reads as unrotated, while the stored angle is kept for single-page
  /// mode.
  /// </summary>
  private int GetRotation()
  {
    return IsDoublePageMode ? 0 : rotation;
  }

  private void SetRotation(int angle)
  {
    rotation = angle;
  }

  private bool IsRotatedSideways()
  {
    return !IsDoublePageMode && isRotatedSideways;
  }

  private void SetRotatedSideways(bool sideways)
  {
    isRotatedSideways = sideways;
  }

  public string ReviewText => StringExtensions.Translate("");
  public string BookmarkText => StringExtensions.Translate("");
  public string ShareText => StringExtensions.Translate("");
  public string TOCDisplay => StringExtensions.Translate("");

  public bool HasToc
  {
    get => hasToc;
    set
    {
      hasToc = value;
      RaisePropertyChanged("");
    }
  }

  /// <summary>
  /// False until InitializeView supplies readerState.
  /// </summary>
  public bool isNotWebtoon
  {
    get => readerState != null && !readerState.CurrentBook.IsVerticalReadDirection;
  }

  public bool HasStruct
  {
    get => hasStruct;
    set
    {
      hasStruct = value;
      RaisePropertyChanged("");
    }
  }

  public string FullScreenDisplay
  {
    get => isFullScreen ? StringExtensions.Translate("") : StringExtensions.Translate("");
  }

  public string MediaDisplay => StringExtensions.Translate("");

  /// <summary>
  /// Index into Pages, which is a spread index in double-page mode and a page index otherwise.
  /// </summary>
  public int currentPage
  {
    get => BookSession.CurrentPage;
    set
    {
      BookSession.CurrentPage = value;
      currentPageSliderLabel = value + 1;
      RaisePropertyChanged("");
      RaisePropertyChanged("");
      // The tracker is null before the first InitializeView and while InitializeView reassigns
      // pages, so those assignments are not counted as reading.
      if (pageTracker == null) return;
      if (isRealigning)
      {
        pageTracker.RealignCurrentPage(ToTrackerPage(value));
      }
      else
      {
        pageTracker.Update(ToTrackerPage(value), readerState.PageCount, IsDoublePageMode ? 2 : 1);
      }
      // Every page change counts as user interaction for the reading timer.
      ReadingTimer.Instance.UserDidInteract();
    }
  }

  public void SetCurrentPage(int page)
  {
    isRealigning = true;
    this.currentPage = page;
    isRealigning = false;
  }

  /// <summary>
  /// Converts a view index to a one-based source page clamped to 1..PageCount. Example: single
  /// page, not inverted, index 0 gives 1; inverted with totalPages 10, index 3 gives 7;
  /// double-page, index 3 gives 4 and then 4*2-1 = 7.
  /// </summary>
  private int ToTrackerPage(int page)
  {
    var num = this.isInvertDirection ? this.totalPages - page : page + 1;
    var num2 = !this.IsDoublePageMode ? num : num * 2 - 1;
    if (num2 < 1)
    {
      num2 = 1;
    }

    if (this.readerState != null && num2 > this.readerState.PageCount)
    {
      num2 = this.readerState.PageCount;
    }

    return num2;
  }

  /// <summary>
  /// Backed by BookSession.LastRow and equal to the number of entries InitializeView adds to Pages.
  /// </summary>
  public int totalPages
  {
    get => BookSession.LastRow;
    set
    {
      BookSession.LastRow = value;
      RaisePropertyChanged("");
      RaisePropertyChanged("");
    }
  }

  public int currentPageSliderLabel
  {
    get => sliderLabel;
    set => sliderLabel = value;
  }

  /// <summary>
  /// One-based label, mirrored for inverted books: with totalPages 10, index 0 reads "10" and index
  /// 9 reads "1".
  /// </summary>
  public string currentPagesLabel
  {
    get
    {
      var num = this.currentPage + 1;
      return (this.isInvertDirection ? (this.totalPages - num + 1).ToString() : num.ToString());
    }
    set { }
  }

  public string pageLabel
  {
    get => string.Format("{0}/{1}", (object)currentPagesLabel, (object)totalPages);
    set { }
  }

  /// <summary>
  /// Setting the window height also resets pageHeight, so sizing falls back to the window when a
  /// page size is unknown; the width setter below does the same for pageWidth.
  /// </summary>
  public double OriginalWindowHeight
  {
    get => originalWindowHeight;
    set
    {
      originalWindowHeight = value;
      pageHeight = value;
    }
  }

  public double OriginalWindowWidth
  {
    get => originalWindowWidth;
    set
    {
      originalWindowWidth = value;
      pageWidth = value;
    }
  }

  /// <summary>
  /// Reports the stored height while rotated sideways; the setter always writes the unswapped
  /// width.
  /// </summary>
  public double PageWidth
  {
    get => IsRotatedSideways() ? pageHeight : pageWidth;
    set
    {
      pageWidth = value;
      RaisePropertyChanged("");
    }
  }

  public double PageHeight
  {
    get => pageHeight;
    set
    {
      pageHeight = value;
      RaisePropertyChanged("");
    }
  }

  /// <summary>
  /// The setting is saved only once readerState is set and only for books whose read direction is
  /// not vertical; the save is not awaited.
  /// </summary>
  public bool IsDoublePageMode
  {
    get => isDoublePageMode;
    set
    {
      isDoublePageMode = value;
      RaisePropertyChanged("");
      if (readerState != null)
      {
        if (!readerState.CurrentBook.IsVerticalReadDirection)
        {
          settings.SetDoublePageModeAsync(isDoublePageMode);
        }
      }
    }
  }

  public bool isLoading
  {
    get => isLoadingValue;
    set
    {
      isLoadingValue = value;
      RaisePropertyChanged("");
    }
  }

  /// <summary>
  /// fit_auto chooses fit-width from the window's shape; any other mode turns fit-width on only for
  /// fit_width.
  /// </summary>
  public FitMode fitMode
  {
    get => fitModeValue;
    set
    {
      fitModeValue = value;
      if (value == FitMode.fit_auto)
      {
        UpdateFitWidthFromWindow();
      }
      else
      {
        isFitWidthMode = value == FitMode.fit_width;
      }
      RaisePropertyChanged("");
      if (readerState != null)
      {
        if (!readerState.CurrentBook.IsVerticalReadDirection)
        {
          settings.SetFitModeAsync(fitModeValue);
        }
      }
    }
  }

  /// <summary>
  /// Saved as 1 or 0 on every assignment.
  /// </summary>
  public bool isFullScreen
  {
    get => isFullScreenValue;
    set
    {
      isFullScreenValue = value;
      RaisePropertyChanged("");
      RaisePropertyChanged("");
      settings.SetFullScreenModeAsync(value ? 1 : 0);
    }
  }

  public bool isVisibleReview => true;

  public bool isEnableTransition
  {
    get => isTransitionEnabled;
    set => isTransitionEnabled = value;
  }

  public bool isShowMenuBar
  {
    get => isMenuBarVisible;
    set
    {
      isMenuBarVisible = value;
      RaisePropertyChanged("");
      RaisePropertyChanged("");
    }
  }

  public bool AlwaysShowNavigationButton
  {
    get => !IsVerticalMode() && isShowMenuBar;
    set { }
  }

  /// <summary>
  /// Reads readerState, so InitializeView must run before this setter is used.
  /// </summary>
  public ReadingTheme CurrentTheme
  {
    get => currentTheme;
    set
    {
      currentTheme = value;
      settings.SetColorModeAsync(currentTheme.ToString());
      RaisePropertyChanged("");
      readerState.CurrentTheme = currentTheme;
    }
  }

  private string GetBookName() => bookName;

  private void SetBookName(string name) => bookName = name;

  public string BookName
  {
    get => GetBookName();
    set
    {
      SetBookName(value);
      RaisePropertyChanged("");
    }
  }

  /// <summary>
  /// Saved on every assignment; with a host attached, switching to vertical re-measures every page
  /// before the host reinitializes. InitializeView writes readMode directly to avoid this.
  /// </summary>
  public PageDirection CurrentReadMode
  {
    get => readMode;
    set
    {
      readMode = value;
      RaisePropertyChanged("");
      RaisePropertyChanged("");
      RaisePropertyChanged("");
      settings.SetVerticalScrollAsync((int)readMode);
      if (ViewHost == null) return;
      if (readMode == PageDirection.Vertical && readerState != null)
      {
        UpdatePageSizes();
      }
      ViewHost.Initialize();
    }
  }

  /// <summary>
  /// DisplayScale stays within these bounds when changed through Refresh and UpdateLayout.
  /// </summary>
  public int MAXIMUM_DISPLAY_SCALE => 30;
  public int MINIMUM_DISPLAY_SCALE => -30;

  public int DisplayScale
  {
    get => displayScale;
    set
    {
      displayScale = value;
      RaisePropertyChanged("");
    }
  }

  public bool IsHideChangeChapterButton
  {
    get => hideChapterButton;
    set
    {
      hideChapterButton = value;
      RaisePropertyChanged("");
    }
  }

  public bool isFitWidthMode
  {
    get => isFitWidth;
    set => isFitWidth = value;
  }

  /// <summary>
  /// Order matters: readerState is set before the setters that save settings, and the tracker is
  /// detached while currentPage and totalPages are reassigned. Pages must be empty on entry, which
  /// CloseDocument ensures.
  /// </summary>
  public void InitializeView(ReaderState2 state, IReaderControl host)
  {
    ViewHost = host;
    readerState = state;
    BookName = state.CurrentBook.BookName;
    // Lets renders run again; sessionVersion is not reset, so renders started before CloseDocument
    // still discard their work.
    lock (syncRoot)
    {
      isClosed = false;
    }

    var tracker = pageTracker;
    pageTracker = null;
    BookSession.LoadFrom(state);
    isInvertDirection = state.CurrentBook.IsInvertReadDirection;
    readMode = state.CurrentReadMode;
    IsDoublePageMode = state.DoublePageMode;
    fitMode = state.fitMode;
    currentTheme = state.CurrentTheme;
    currentPage = state.CurrentPageIndex;
    totalPages = state.PageCount;
    isFullScreen = state.IsFullScreen;
    isEnableTransition = state.IsTransitionEnabled;
    hasPromptedEnd = false;
    hasPromptedFinish = false;
    // Converts to spreads, where spread 0 holds only source page 0. Example: PageCount 7 gives
    // 7/2+1 = 4, odd so 5 spreads; CurrentPageIndex 3 gives 3/2 = 1, odd so spread 2.
    if (IsDoublePageMode)
    {
      totalPages = state.PageCount / 2 + 1;
      if (state.PageCount % 2 > 0)
      {
        totalPages++;
      }

      // currentPage holds state.CurrentPageIndex here, so this checks whether the saved index
      // equals the page count.
      if (currentPage == state.PageCount)
      {
        currentPage = totalPages;
      }
      else
      {
        currentPage = state.CurrentPageIndex / 2;
        if (state.CurrentPageIndex % 2 > 0)
        {
          currentPage++;
        }
      }
    }

    for (int i = 0; i < totalPages; i++)
    {
      Pages.Add(new PageImageModel());
    }

    // A snapshot of the filled list; it is rebuilt only by the next InitializeView.
    reversedPages = (isInvertDirection ? new ObservableCollection<PageImageModel>(Pages.Reverse()) : null);
    // A reused tracker is realigned to the new index; a new one is seeded with the page count and
    // the pages per step.
    if (tracker != null)
    {
      pageTracker = tracker;
      pageTracker.RealignCurrentPage(ToTrackerPage(currentPage));
    }
    else
    {
      pageTracker = new PdfPageScrollTracker();
      pageTracker.SetInitialPage(ToTrackerPage(currentPage), state.PageCount, IsDoublePageMode ? 2 : 1);
    }

    // The reading timer runs only when page sync is enabled for the current user.
    if (settings.GetCurrentUser().IsSyncReadingPage == 1)
    {
      ReadingTimer.Instance.StartTimer(ReadingTimer.CONTROLLER_PDF);
    }

    RefreshBookmarks();
    UpdatePageSizes();
    // Both loaders are async void and run on without being awaited; their results reach the host
    // later.
    LoadTocAsync();
    LoadStructureAsync();
  }

  /// <summary>
  /// Horizontal and other non-vertical modes need only the current page; vertical mode lays out
  /// every page, so it loads the on-disk size cache first and saves any newly measured sizes
  /// afterwards.
  /// </summary>
  public void UpdatePageSizes()
  {
    if (CurrentReadMode != PageDirection.Vertical)
    {
      UpdatePageSize(currentPage);
      return;
    }

    LoadSizeCache();
    for (int i = 0; i < totalPages && i < Pages.Count; i++)
    {
      UpdatePageSize(i);
    }

    SaveSizeCache();
  }

  /// <summary>
  /// Out-of-range indices are ignored; only the current page pushes its size to the host view.
  /// </summary>
  private void UpdatePageSize(int pageIndex)
  {
    if (pageIndex < 0 || pageIndex >= Pages.Count)
    {
      return;
    }

    MeasurePage(pageIndex, currentPage == pageIndex, out var item, out var item2);
    Pages[pageIndex].PageWidth = item;
    Pages[pageIndex].PageHeight = item2;
  }

  /// <summary>
  /// Vertical mode re-measures only pages within two of the current one, at most five pages.
  /// </summary>
  public void UpdateVisiblePageSizes()
  {
    if (CurrentReadMode == PageDirection.Horizontal)
    {
      MeasurePage(currentPage, true, out var width, out var height);
      Pages[currentPage].PageWidth = width;
      Pages[currentPage].PageHeight = height;
      return;
    }

    for (int i = 0; i < totalPages && i < Pages.Count; i++)
    {
      if (currentPage - i <= 2 && currentPage - i >= -2)
      {
        MeasurePage(i, currentPage == i, out var width, out var height);
        Pages[i].PageWidth = width;
        Pages[i].PageHeight = height;
      }
    }
  }

  /// <summary>
  /// Maps a spread index to its left source page 2i-1 in double-page mode, clamped to
  /// 0..FirstRow-1. Example: spread 0 gives -1, clamped to 0; spread 3 gives 5.
  /// </summary>
  private int ToSourcePage(int pageIndex)
  {
    var num = IsDoublePageMode ? 2 * pageIndex - 1 : pageIndex;
    return Math.Max(0, Math.Min(num, BookSession.FirstRow - 1));
  }

  private void ResetSizeCacheIfBookChanged()
  {
    if (sizeCacheFolder != BookSession.Title())
    {
      pageSizeCache.Clear();
      sizeCacheFolder = BookSession.Title();
      sizeCacheLoaded = false;
      sizeCacheDirty = false;
    }
  }

  /// <summary>
  /// Cache first; otherwise asks the renderer under syncRoot, and returns (0,0) once the session is
  /// closed.
  /// </summary>
  private Point2D GetPageSize(int pageIndex)
  {
    ResetSizeCacheIfBookChanged();
    Point2D value;
    if (pageSizeCache.TryGetValue(pageIndex, out value))
    {
      return value;
    }

    lock (syncRoot)
    {
      if (isClosed)
      {
        return new Point2D(0.0, 0.0);
      }

      // RowOf gives the document index for GetDocumentHandle, and ColumnOf the page argument for
      // that document.
      var intPtr = GetDocumentHandle(BookSession.RowOf(pageIndex));
      value = renderer.GetPageSize(intPtr, BookSession.ColumnOf(pageIndex));
    }

    // Zero or negative sizes are returned but not cached, so they are asked for again next time.
    if (value.X > 0.0 && value.Y > 0.0)
    {
      pageSizeCache[pageIndex] = value;
      sizeCacheDirty = true;
    }

    return value;
  }

  private string GetSizeCachePath()
  {
    return BookSession.Title() + "";
  }

  /// <summary>
  /// Uses the alternate edition number when isUseAlter is 1.
  /// </summary>
  private int GetEdition()
  {
    return BookSession.Book().isUseAlter != 1 ? BookSession.Book().BookEdition : BookSession.Book().AlterBookEdition;
  }

  /// <summary>
  /// Reads the cache only once per book. The whole file is ignored when its edition or page count
  /// differs from the open book, and single entries with a key outside 0..FirstRow-1 or
  /// non-positive sides are skipped. Any exception leaves whatever was loaded so far.
  /// </summary>
  private void LoadSizeCache()
  {
    ResetSizeCacheIfBookChanged();
    if (sizeCacheLoaded)
    {
      return;
    }
    sizeCacheLoaded = true;
    try
    {
      if (!File.Exists(GetSizeCachePath()))
      {
        return;
      }

      SizeCacheFile cacheFile = JsonConvert.DeserializeObject<SizeCacheFile>(File.ReadAllText(GetSizeCachePath()));
      if (cacheFile == null || cacheFile.PageSizes == null || cacheFile.Edition != GetEdition() || cacheFile.PageCount != BookSession.FirstRow)
      {
        return;
      }

      foreach (KeyValuePair<int, double[]> item in cacheFile.PageSizes)
      {
        double[] value = item.Value;
        if (item.Key >= 0 && item.Key < BookSession.FirstRow && value != null && value.Length == 2 && value[0] > 0.0 && value[1] > 0.0)
        {
          pageSizeCache[item.Key] = new Point2D(value[0], value[1]);
        }
      }
    }
    catch (Exception)
    {
      // ignored
    }
  }

  /// <summary>
  /// Writes nothing until a load was attempted and a new size was measured; the dirty flag is
  /// cleared only after a successful write, so a failed write is tried again next time.
  /// </summary>
  private void SaveSizeCache()
  {
    if (!sizeCacheLoaded || !sizeCacheDirty)
    {
      return;
    }
    try
    {
      SizeCacheFile cacheFile = new SizeCacheFile();
      cacheFile.Edition = GetEdition();
      cacheFile.PageCount = BookSession.FirstRow;
      foreach (KeyValuePair<int, Point2D> item in pageSizeCache)
      {
        cacheFile.PageSizes[item.Key] = new double[2] { item.Value.X, item.Value.Y };
      }

      File.WriteAllText(GetSizeCachePath(), JsonConvert.SerializeObject(cacheFile));
      sizeCacheDirty = false;
    }
    catch (Exception)
    {
      // ignored
    }
  }

  /// <summary>
  /// Fetches the table of contents only when the book has one and none is on the book already. The
  /// parsed entries back SetTransitionTime, and their titles go to the host through SetBookmarks.
  /// </summary>
  private async void LoadTocAsync()
  {
    if (readerState.CurrentBook.hasToc() && readerState.CurrentBook.Toc == null)
    {
      string text = await repository.GetPdfTocAsync(BookSession.Book().BookID);
      if (text != null)
      {
        tocEntries = JsonConvert.DeserializeObject<PdfToc[]>(text);
        List<string> list = new List<string>();
        PdfToc[] array = tocEntries;
        foreach (PdfToc item in array)
        {
          list.Add(item.Title);
        }

        HasToc = true;
        ViewHost.SetBookmarks(list);
      }
    }
  }

  /// <summary>
  /// Runs when any worker finishes. A failed render stops the chain. When the main worker finishes
  /// with no request queued, the neighbours are prefetched; indices past either end are dropped by
  /// OnRenderPage.
  /// </summary>
  private void OnRenderCompleted(object sender, RunWorkerCompletedEventArgs e)
  {
    ProgressWorker worker = (ProgressWorker)sender;
    if (e.Error != null)
    {
      return;
    }

    if (worker == mainWorker && pendingPage < 0)
    {
      int num = worker.currentIndex;
      if (!nextWorker.IsBusy)
      {
        nextWorker.StartIndexed(num + 1, false);
      }

      if (!previousWorker.IsBusy)
      {
        previousWorker.StartIndexed(num - 1, false);
      }
    }

    StartPendingRender();
    // Re-renders this worker's page once per renderVersion: only when it is idle, has not already
    // re-run for this version, and its page holds a bitmap from an older version.
    if (!(worker.IsBusy || worker.lastIndex == renderVersion || !IsStale(worker.currentIndex)))
    {
      worker.lastIndex = renderVersion;
      worker.StartIndexed(worker.currentIndex, false);
    }
  }

  /// <summary>
  /// Pages without a bitmap, or outside Pages, are never stale, so they are not re-rendered here.
  /// </summary>
  private bool IsStale(int pageIndex)
  {
    if (pageIndex >= 0 && pageIndex < Pages.Count && Pages[pageIndex].Bitmap != null)
    {
      return Pages[pageIndex].RenderVersion != renderVersion;
    }

    return false;
  }

  /// <summary>
  /// The queued page starts only on the main worker and only once AreWorkersIdle allows it; the
  /// queue is cleared before starting.
  /// </summary>
  private void StartPendingRender()
  {
    if (pendingPage < 0 || !AreWorkersIdle())
    {
      return;
    }
    int num = pendingPage;
    pendingPage = -1;
    mainWorker.StartIndexed(num, false);
  }

  /// <summary>
  /// Non-vertical modes wait only for the main worker; vertical mode waits for all three, since the
  /// neighbours are rendered for the same scroll view.
  /// </summary>
  private bool AreWorkersIdle()
  {
    if (CurrentReadMode != PageDirection.Vertical)
    {
      return !mainWorker.IsBusy;
    }
    if (!mainWorker.IsBusy && !nextWorker.IsBusy)
    {
      return !previousWorker.IsBusy;
    }
    return false;
  }

  /// <summary>
  /// Runs on a worker thread. It checks the session under syncRoot before every native step and
  /// publishes the bitmap only if the session is still current.
  /// </summary>
  private void OnRenderPage(object sender, DoWorkEventArgs e)
  {
    isLoading = true;
    int num = (int)e.Argument;
    if (num < 0 || num >= Pages.Count)
    {
      return;
    }
    ProgressWorker worker = (ProgressWorker)sender;
    int num2 = renderVersion;
    // A bitmap already rendered under the current version is kept unless the worker is retrying;
    // for the current page the host is still resized to the stored bounds.
    if (Pages[num].Bitmap != null && Pages[num].RenderVersion == num2 && !worker.isRetry)
    {
      if (num == currentPage && !double.IsNaN(Pages[num].ImageBoxWidth))
      {
        UpdateViewSize(Pages[num].ImageBoxWidth, Pages[num].ImageBoxHeight, false);
      }
      return;
    }
    int num3;
    bool flag;
    // Session version and page mode are captured once, so the whole render works from one
    // consistent snapshot.
    lock (syncRoot)
    {
      if (isClosed)
      {
        return;
      }
      num3 = sessionVersion;
      flag = IsDoublePageMode;
    }
    // In double-page mode spread n holds source pages 2n-1 and 2n; spread 0 has no left page,
    // since its left index is -1.
    int num4 = (!flag) ? num : (2 * num - 1);
    int num5 = num4 + 1;
    int index = BookSession.RowOf(num4);
    int index2 = BookSession.RowOf(num5);
    // True only when a right page exists in double-page mode.
    bool flag2 = flag && num5 < BookSession.FirstRow;
    Point2D size;
    lock (syncRoot)
    {
      if (!IsSessionCurrent(num3))
      {
        return;
      }
      nint ptr = GetDocumentHandle(index);
      // Records the last document index opened; OpenDocumentHandle uses it when asked for a
      // negative index.
      BookSession.TotalPages = index;
      // Measured before the right page's document is opened, which closes this one's handle when
      // the two pages lie in different files.
      size = renderer.GetPageSize(ptr, BookSession.ColumnOf(num4));
      if (flag2)
      {
        GetDocumentHandle(index2);
      }
      // If the left page's size is invalid, as for spread 0, the right page's size is used
      // instead.
      if (flag && !IsValidSize(size) && flag2)
      {
        size = renderer.GetPageSize(GetDocumentHandle(index2), BookSession.ColumnOf(num5));
      }
    }
    // In double-page mode the host is resized later, from the combined bounds of both halves,
    // instead of inside ComputePageSize.
    bool flag3 = flag && num < BookSession.LastRow;
    ComputePageSize(size, worker.isRetry, out int widthPx, out int heightPx, out var boundWidth, out var boundHeight, num == currentPage && !flag3);
    // In double-page mode ComputePageSize gives the full spread width and a doubled height, so
    // halving both gives one page's bitmap.
    if (flag)
    {
      widthPx /= 2;
      heightPx /= 2;
    }
    using Bitmap bitmap = new Bitmap(widthPx, heightPx, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
    // False means the session ended while rendering, so the result is dropped.
    if (!TryRenderInto(num3, num4, index, true, bitmap))
    {
      return;
    }
    BitmapSource bitmapImage;
    if (flag && num < BookSession.LastRow)
    {
      Point2D size2;
      lock (syncRoot)
      {
        if (!IsSessionCurrent(num3))
        {
          return;
        }
        // With no right page a zero handle is passed; any invalid size it yields is replaced by
        // the left page's size below.
        nint ptr2 = flag2 ? GetDocumentHandle(index2) : IntPtr.Zero;
        size2 = renderer.GetPageSize(ptr2, BookSession.ColumnOf(num5));
      }
      if (!IsValidSize(size2))
      {
        size2 = size;
      }
      ComputePageSize(size2, worker.isRetry, out int widthPx2, out int heightPx2, out var innerBoundWidth, out var innerBoundHeight, false);
      // Same combination as MeasurePage: the mean of the two widths and the taller height.
      boundWidth = (boundWidth + innerBoundWidth) / 2.0;
      boundHeight = Math.Max(boundHeight, innerBoundHeight);
      if (num == currentPage)
      {
        UpdateViewSize(boundWidth, boundHeight, worker.isRetry);
      }
      widthPx2 /= 2;
      heightPx2 /= 2;
      using Bitmap bitmap2 = new Bitmap(widthPx2, heightPx2, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      // With no right page the zero handle is used, and RenderPage draws nothing when the index
      // equals FirstRow, leaving that half undrawn.
      if (!TryRenderInto(num3, num5, index2, flag2, bitmap2))
      {
        return;
      }
      // The combined bitmap is as tall as the taller half and as wide as both together.
      int num6 = bitmap.Height;
      if (bitmap.Height < bitmap2.Height)
      {
        num6 = bitmap2.Height;
      }
      using Bitmap bitmap3 = new Bitmap(bitmap.Width + bitmap2.Width, num6, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
      // The theme is applied only to halves that hold a real page.
      if (num4 >= 0)
      {
        renderer.ApplyTheme(bitmap, CurrentTheme);
      }
      if (flag2)
      {
        renderer.ApplyTheme(bitmap2, CurrentTheme);
      }
      CombinePages(bitmap, bitmap2, bitmap3);
      bitmapImage = BitmapConverter.ToBitmapSource(bitmap3);
    }
    else
    {
      // Single pages are rotated after theming. When RotateRightAngle reports success the same
      // bitmap is converted; otherwise a rotated copy from RotateBitmap is used.
      renderer.ApplyTheme(bitmap, CurrentTheme);
      if (GetRotation() > 0)
      {
        if (BitmapConverter.RotateRightAngle(bitmap, GetRotation()))
        {
          bitmapImage = BitmapConverter.ToBitmapSource(bitmap);
        }
        else
        {
          using Bitmap image = BitmapConverter.RotateBitmap(bitmap, GetRotation());
          bitmapImage = BitmapConverter.ToBitmapSource(image);
        }
      }
      else
      {
        bitmapImage = BitmapConverter.ToBitmapSource(bitmap);
      }
    }
    // A last session check, so a render finished after CloseDocument or a rebuild never writes
    // into the new Pages.
    bool isCurrent;
    lock (syncRoot)
    {
      isCurrent = IsSessionCurrent(num3) && num < Pages.Count;
    }
    if (!isCurrent)
    {
      return;
    }
    // Stores the version captured at the start; if SetLayout bumped it in the meantime, the page
    // still reads as stale and OnRenderCompleted renders it again.
    Pages[num].RenderVersion = num2;
    Pages[num].ImageBoxWidth = boundWidth;
    Pages[num].ImageBoxHeight = boundHeight;
    Pages[num].Bitmap = bitmapImage;
    isLoading = false;
  }

  /// <summary>
  /// Callers hold syncRoot, so isClosed and sessionVersion are read consistently.
  /// </summary>
  private bool IsSessionCurrent(int version)
  {
    if (!isClosed)
    {
      return version == sessionVersion;
    }
    return false;
  }

  /// <summary>
  /// Checks the session and renders in one locked step, so the document handle cannot be closed
  /// between the check and the render.
  /// </summary>
  private bool TryRenderInto(int version, int pageIndex, int documentIndex, bool hasDocument, Bitmap target)
  {
    lock (syncRoot)
    {
      if (!IsSessionCurrent(version))
      {
        return false;
      }
      nint intPtr = hasDocument ? GetDocumentHandle(documentIndex) : IntPtr.Zero;
      RenderPage(pageIndex, target, intPtr);
      return true;
    }
  }

  /// <summary>
  /// Picks the start page: the locally saved index, unless page sync is on and the server's reading
  /// date is later than the local saved position. Then the server's one-based page is made
  /// zero-based, for example 12 becomes 11, or 0 if missing. Nothing is written when the position
  /// was already restored.
  /// </summary>
  public async Task LoadPagesAsync(ReaderState2 state)
  {
    var page = state.CurrentPageIndex;
    if (settings.GetCurrentUser().IsSyncReadingPage == 1)
    {
      var result = await repository.OpenBookAsync(state.CurrentBook.BookID);
      if (result.IsSuccess)
      {
        var record = result.Value;
        int serverPage;
        if (record.CurrentPagePDF.HasValue)
        {
          serverPage = record.CurrentPagePDF.Value - 1;
        }
        else
        {
          serverPage = 0;
        }
        DateTime serverDate;
        if (record.ReadingPDFDate.HasValue)
        {
          serverDate = record.ReadingPDFDate.Value;
        }
        else
        {
          serverDate = DateTime.MinValue;
        }
        if (AppUtilities.CompareDates(AppUtilities.ParseDateExact(state.SavedPosition, "yyyy-MM-dd HH:mm:ss"), serverDate) < 0)
          page = serverPage;
      }
    }
    if (!state.IsPositionRestored)
      state.CurrentPageIndex = page;
  }

  public int GetCurrentPage() => currentPage;

  public PageImageModel GetCurrentPageModel() => Pages[currentPage];

  /// <summary>
  /// Zooms in one step: +5 from 0 up to 149 and +2 from -60 to -1, so -2 reaches 0 and the next
  /// step reaches 5. DisplayScale grows by one up to 30.
  /// </summary>
  public void Refresh()
  {
    if (zoomPercent >= 0 && zoomPercent < maxZoom)
    {
      zoomPercent += 5;
    }
    else if (zoomPercent >= minZoom && zoomPercent <= 0)
    {
      zoomPercent += 2;
    }
    if (DisplayScale < MAXIMUM_DISPLAY_SCALE)
    {
      DisplayScale++;
    }
  }

  /// <summary>
  /// Zooms out one step: -2 from -59 to 0 and -5 from 1 to 150, so 5 goes to 0 and then to -2.
  /// DisplayScale shrinks by one down to -30.
  /// </summary>
  public void UpdateLayout()
  {
    if (zoomPercent > minZoom && zoomPercent <= 0)
    {
      zoomPercent -= 2;
    }
    else if (zoomPercent >= 0 && zoomPercent <= maxZoom)
    {
      zoomPercent -= 5;
    }
    if (DisplayScale > MINIMUM_DISPLAY_SCALE)
    {
      DisplayScale--;
    }
  }

  /// <summary>
  /// Converts a display scale to zoom with the same step sizes as Refresh and UpdateLayout: 3 gives
  /// 15 and -4 gives -8.
  /// </summary>
  public void SetDisplayScale(int scale)
  {
    DisplayScale = scale;
    if (scale < 0)
    {
      zoomPercent = scale * 2;
    }
    else if (scale > 0)
    {
      zoomPercent = scale * 5;
    }
    else
    {
      zoomPercent = 0;
    }
  }

  public bool IsZoomed()
  {
    return zoomPercent != 0;
  }

  public bool IsVerticalMode()
  {
    return CurrentReadMode == PageDirection.Vertical;
  }

  /// <summary>
  /// Locks the whole bitmap for writing and has the renderer fill it row by row using the locked
  /// stride; exceptions from rendering are swallowed and the bits are unlocked in finally.
  /// </summary>
  public void CopyNativeToBitmap(nint source, Bitmap target)
  {
    System.Drawing.Imaging.BitmapData bitmapData = null;
    try
    {
      bitmapData = target.LockBits(new System.Drawing.Rectangle(0, 0, target.Width, target.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, target.PixelFormat);
      renderer.RenderPage(bitmapData.Scan0, source, target.Width, target.Height, 0, 0, target.Width, target.Height, bitmapData.Stride, true);
    }
    catch
    {
      // ignored
    }
    finally
    {
      target.UnlockBits(bitmapData);
    }
  }

  /// <summary>
  /// Hides the menu bar, advances the index and asks for page a, which SetLayout replaces with the
  /// new current page when out of range. Then it checks for the end of the book.
  /// </summary>
  public void onMoveNextPage(int a)
  {
    isShowMenuBar = false;
    BeforePageMove();
    currentPage++;
    SetLayout(false, a, false);
    RefreshChapterButton();
  }

  /// <summary>
  /// Frees bitmaps outside the current page and its two neighbours; releaseAll frees every bitmap.
  /// Vertical mode frees nothing unless releaseAll is set, because its neighbours are managed by
  /// SelectPages.
  /// </summary>
  public void SetTransitionEnabled(bool releaseAll = false)
  {
    if (CurrentReadMode == PageDirection.Vertical && !releaseAll)
    {
      return;
    }
    if (isReleasing)
    {
      return;
    }
    isReleasing = true;
    for (int i = 0; i < Pages.Count; i++)
    {
      if ((i != currentPage && i != currentPage + 1 && i != currentPage - 1) || releaseAll)
      {
        Pages[i].Bitmap = null;
      }
    }
    isReleasing = false;
  }

  public void ReleaseOtherBitmaps()
  {
    for (int i = 0; i < Pages.Count; i++)
    {
      if (i != currentPage)
      {
        Pages[i].Bitmap = null;
      }
    }
  }

  public void ToggleMenuBar()
  {
    isShowMenuBar = !isShowMenuBar;
  }

  public bool IsMenuBarVisible()
  {
    return isShowMenuBar;
  }

  /// <summary>
  /// For inverted books this only shows the toolbar and otherwise opens the next issue;
  /// onClickNextFirstPage below does the reverse.
  /// </summary>
  public void onClickPreviousFinalPage()
  {
    if (BookSession.IsInverted())
    {
      ViewHost.ShowToolbar();
      return;
    }

    OpenNextInSeries();
  }

  public void onClickNextFirstPage()
  {
    if (BookSession.IsInverted())
    {
      OpenNextInSeries();
      return;
    }
    ViewHost.ShowToolbar();
  }

  /// <summary>
  /// Looks up the issue numbered one higher in the same series; the toolbar is hidden when none
  /// exists.
  /// </summary>
  private void OpenNextInSeries()
  {
    Book series = repository.GetBook(BookSession.Book().BookID);
    Book book = repository.GetBook(series.SeriesID, series.SeriesIssueID + 1);
    if (book == null)
    {
      ViewHost.HideToolbar();
    }
    else
    {
      ViewHost.OpenBook(book);
    }
  }

  public void onMovePreviousPage(int a)
  {
    isShowMenuBar = false;
    BeforePageMove();
    currentPage--;
    SetLayout(false, a, false);
    RefreshChapterButton();
  }

  /// <summary>
  /// Async void, run after each page move. For books accepted by CanMarkAsFinished with 2, it tries
  /// once to finish silently at 99% progress or more, clearing the flag on failure so the next move
  /// tries again. Otherwise, for books accepted with 1, it closes the reader once on the last page.
  /// </summary>
  public async void RefreshChapterButton()
  {
    if (readerState == null || totalPages <= 0)
    {
      return;
    }

    Book book = repository.GetBook(readerState.CurrentBook.BookID);
    if (book != null)
    {
      if (BookActions.CanMarkAsFinished(book, 2))
      {
        if (!hasPromptedFinish && GetProgressPercent() >= 99.0)
        {
          hasPromptedFinish = true;
          if (!(await BookActions.TryFinishBookSilentlyAsync(book)))
          {
            hasPromptedFinish = false;
          }
        }

        return;
      }
      if (BookActions.CanMarkAsFinished(book, 1) && !hasPromptedEnd && IsAtLastPage())
      {
        hasPromptedEnd = true;
        ViewHost.CloseReader();
      }
    }
  }

  /// <summary>
  /// In inverted books the last page read is index 0.
  /// </summary>
  private bool IsAtLastPage()
  {
    if (isInvertDirection)
    {
      return currentPage <= 0;
    }
    return currentPage >= totalPages - 1;
  }

  /// <summary>
  /// One-based progress, mirrored for inverted books. Example: totalPages 10, index 9 gives 100
  /// when not inverted; index 0 gives 100 when inverted.
  /// </summary>
  private double GetProgressPercent()
  {
    if (totalPages <= 0)
    {
      return 0.0;
    }
    var num = currentPage + 1;
    if (isInvertDirection)
    {
      return (double)(totalPages - num + 1) / (double)totalPages * 100.0;
    }
    return (double)num / (double)totalPages * 100.0;
  }

  /// <summary>
  /// The owner window comes from the host when it is a WPF Page; the reader resets only if
  /// finishing succeeds.
  /// </summary>
  public async void ReloadPages()
  {
    Book book = repository.GetBook(readerState.CurrentBook.BookID);
    Window owner = ViewHost is Page page ? Window.GetWindow(page) : null;
    if (await BookActions.TryFinishBookAsync(owner, book))
    {
      ViewHost.ResetReader();
    }
  }

  private void BeforePageMove()
  {
  }

  /// <summary>
  /// Monitor locks are re-entrant, so callers already holding syncRoot can call this.
  /// </summary>
  private nint GetDocumentHandle(int documentIndex)
  {
    lock (syncRoot)
    {
      return OpenDocumentHandle(documentIndex);
    }
  }

  /// <summary>
  /// Keeps at most one document open: every other handle is unregistered and closed first, so
  /// asking for a second file closes the first. A negative index falls back to the last document
  /// index recorded in BookSession.TotalPages.
  /// </summary>
  private nint OpenDocumentHandle(int documentIndex)
  {
    int num2 = ((documentIndex >= 0) ? documentIndex : BookSession.TotalPages);
    foreach (int item in BookSession.Handles().Keys.Where(nn => nn != num2).ToList())
    {
      BookState.PageHandle handle = BookSession.Handles()[item];
      StreamRegistry.Unregister(handle.GetFlags());
      renderer.CloseDocument(handle.GetHandle());
      BookSession.Handles().Remove(item);
    }

    if (BookSession.Handles().ContainsKey(num2))
    {
      if (BookSession.Handles().TryGetValue(num2, out var value))
      {
        return value.GetHandle();
      }
    }

    // Opens the packed file for this document index, registers its stream together with a value
    // derived from the book key, and opens it in the renderer by the registered id and stream
    // length.
    string text = PageRenderer.GetPackPassword(repository.GetBookKey(BookSession.Book().BookID.ToString()));
    int fromResult = StreamRegistry.Register(File.OpenRead(BookSession.Title() + "" + num2.ToString() + ".apk"), text);
    nint intPtr = renderer.OpenDocument((IntPtr)fromResult, BookSession.Rows.ToString(), num2.ToString(), BookSession.Author(), BookSession.Isbn(), StreamRegistry.Find(fromResult).Length);
    // A duplicate key is ignored, leaving the handle already stored in the map.
    try
    {
      BookSession.Handles().Add(num2, new BookState.PageHandle(intPtr, fromResult));
    }
    catch (ArgumentException)
    {
      // ignored
    }

    return intPtr;
  }

  /// <summary>
  /// Assigns through the currentPage setter, so labels and the tracker update as for any page move.
  /// </summary>
  public void SetZoom(int page)
  {
    this.currentPage = page;
  }

  /// <summary>
  /// A window taller than it is wide fits pages to width.
  /// </summary>
  private void UpdateFitWidthFromWindow()
  {
    if (OriginalWindowHeight > OriginalWindowWidth)
    {
      isFitWidthMode = true;
    }
    else
    {
      isFitWidthMode = false;
    }
  }

  /// <summary>
  /// Skips unchanged sizes unless forced. From a worker thread it runs synchronously on the UI
  /// dispatcher, checking again there because another call may have updated the last size first.
  /// </summary>
  private void UpdateViewSize(double width, double height, bool forceSet)
  {
    if (!forceSet && width == lastViewWidth && height == lastViewHeight)
    {
      return;
    }
    var dispatcher = Application.Current?.Dispatcher;
    if (dispatcher != null && !dispatcher.CheckAccess())
    {
      dispatcher.Invoke(() =>
      {
        if (!forceSet && width == lastViewWidth && height == lastViewHeight)
        {
          return;
        }
        lastViewWidth = width;
        lastViewHeight = height;
        ViewHost.ResizeView(width, height);
      });

      return;
    }

    if (!forceSet && width == lastViewWidth && height == lastViewHeight)
    {
      return;
    }
    lastViewWidth = width;
    lastViewHeight = height;
    ViewHost.ResizeView(width, height);
  }

  private static bool IsValidSize(Point2D size)
  {
    return size.X > 0.0 && size.Y > 0.0;
  }

  /// <summary>
  /// Double-page spreads measure the left page 2i-1 (clamped) and the right page 2i, using the left
  /// size when the right is past the end. Spread 0 has no left page, so page 0 is used for both.
  /// The result is the mean width and the larger height.
  /// </summary>
  private void MeasurePage(int pageIndex, bool updateView, out double width, out double height)
  {
    if (!IsDoublePageMode)
    {
      ComputePageSize(GetPageSize(ToSourcePage(pageIndex)), true, out var _, out var _, out width, out height, updateView);
      return;
    }

    var num = 2 * pageIndex - 1;
    var num2 = num + 1;
    var item = BookSession.FirstRow - 1;
    var size = GetPageSize(Math.Max(0, Math.Min((num >= 0) ? num : num2, item)));
    var size2 = (num2 <= item) ? GetPageSize(num2) : size;
    ComputePageSize(size, true, out var _, out var _, out var width1, out var height1, false);
    ComputePageSize(size2, true, out var _, out var _, out var width2, out var height2, false);
    width = (width1 + width2) / 2.0;
    height = Math.Max(height1, height2);
    if (updateView)
    {
      UpdateViewSize(width, height, true);
    }
  }

  /// <summary>
  /// Turns a page size into view bounds and bitmap pixels. Without fit-width, height is the window
  /// height times (100+zoom)% and width follows the aspect. Example: window height 1000, zoom 10,
  /// page 600x800 gives 1100 by 825. In double-page mode width is doubled and capped at 98% of the
  /// window. An invalid size keeps the last pageWidth and pageHeight.
  /// </summary>
  private void ComputePageSize(Point2D size, bool forceSet, out int pixelWidth, out int pixelHeight, out double width, out double height, bool overrideWidthFit)
  {
    double num = pageWidth;
    double item = pageHeight;
    if (IsValidSize(size))
    {
      if (!isFitWidthMode)
      {
        item = (100 + zoomPercent) * OriginalWindowHeight / 100.0;
        num = (int)(size.X * item / size.Y);
        if (IsDoublePageMode)
        {
          num *= 2.0;
          if (num > OriginalWindowWidth)
          {
            num = OriginalWindowWidth * 0.98;
            item = (int)(size.Y * num / size.X / 2.0);
          }
        }
      }
      else
      {
        // Fit-width uses 98% of the zoomed window width, halved for vertical-read-direction books;
        // height follows the aspect, halved in double-page mode.
        num = (100 + zoomPercent) * OriginalWindowWidth / 100.0 * (BookSession.Book().IsVerticalReadDirection ? 0.5 : 1.0) * 0.98;
        item = (int)(size.Y * num / size.X / (IsDoublePageMode ? 2 : 1));
      }

      // Both sides are snapped to the DPI grid before being stored in PageWidth and PageHeight.
      num = AppUtilities.RoundToGrid(num, AppUtilities.GetDpiScaleX(), IsDoublePageMode);
      item = AppUtilities.RoundToGrid(item, AppUtilities.GetDpiScaleY(), false);
      PageWidth = num;
      PageHeight = item;
    }
    width = IsRotatedSideways() ? item : num;
    height = item;
    if (overrideWidthFit)
      UpdateViewSize(width, height, forceSet);
    // Pixel size is scaled down to at most 24,000,000 pixels and 8192 on the longest side.
    // Example: 6000x5000 is 30,000,000, so the factor is sqrt(0.8) and the size becomes about
    // 5366x4472.
    AppUtilities.ScaleToPixels(width, height, out int num2, out int num3);
    if (IsDoublePageMode)
      num3 *= 2;
    if (IsRotatedSideways())
      num2 = num3;
    // In double-page mode the doubled height is halved again here, so the limits apply to one
    // page.
    var num4 = IsDoublePageMode ? num3 / 2 : num3;
    var num5 = (long)num2 * (long)num4;
    double num6 = 1.0;
    if (num5 > 24000000L)
      num6 = Math.Sqrt(24000000.0 / num5);
    var num7 = Math.Max(num2, num4);
    if (num7 * num6 > 8192.0)
      num6 = 8192.0 / num7;
    if (num6 < 1.0)
    {
      num2 = Math.Max(1, (int)(num2 * num6));
      num3 = Math.Max(1, (int)(num3 * num6));
    }

    pixelWidth = num2;
    pixelHeight = num3;
  }

  /// <summary>
  /// Vertical mode only: frees bitmaps more than one page outside first..last unless their index is
  /// in keep.
  /// </summary>
  public void SelectPages(ICollection<int> keep, int first, int last)
  {
    if (CurrentReadMode != PageDirection.Vertical)
    {
      return;
    }
    for (int num = 0; num < Pages.Count; num++)
    {
      if (Pages[num].Bitmap != null && (num < first - 1 || num > last + 1) && !keep.Contains(num))
      {
        Pages[num].Bitmap = null;
      }
    }
  }

  /// <summary>
  /// A forced re-render bumps renderVersion, making every existing bitmap stale, and re-measures
  /// pages. An index outside 0..totalPages means the current page. The render starts now if the
  /// workers are idle; otherwise it replaces any queued request.
  /// </summary>
  public void SetLayout(bool forceReRender = false, int pageNumber = -1, bool forceFullRerender = false)
  {
    if (forceReRender)
    {
      renderVersion++;
      UpdatePageSizes();
    }

    if (pageNumber < 0 || pageNumber > totalPages)
    {
      pageNumber = currentPage;
    }
    else
    {
      SetZoom(pageNumber);
    }

    if (forceFullRerender && CurrentReadMode == PageDirection.Horizontal)
    {
      ReleaseOtherBitmaps();
    }
    else
    {
      SetTransitionEnabled(forceReRender && CurrentReadMode == PageDirection.Vertical);
    }

    if (AreWorkersIdle())
    {
      mainWorker.StartIndexed(pageNumber, forceReRender);
      pendingPage = -1;
    }
    else
    {
      pendingPage = pageNumber;
    }
  }

  /// <summary>
  /// An index equal to FirstRow, one past the last source page, draws nothing.
  /// </summary>
  private void RenderPage(int pageIndex, Bitmap target, nint document)
  {
    if (pageIndex == BookSession.FirstRow)
    {
      return;
    }
    nint ptr = renderer.LoadPage(document, BookSession.ColumnOf(pageIndex));
    CopyNativeToBitmap(ptr, target);
    renderer.ClosePage(ptr);
  }

  /// <summary>
  /// Places the pages side by side and centres the shorter one vertically. Example: left 800 high
  /// and right 600 high puts the right page at y 100.
  /// </summary>
  private void CombinePages(Bitmap left, Bitmap right, Bitmap target)
  {
    using Graphics graphics = Graphics.FromImage(target);
    int num = left.Height;
    int num2 = 0;
    int y = num / 2 - right.Height / 2;
    if (left.Height < right.Height)
    {
      int height = right.Height;
      y = 0;
      num2 = height / 2 - left.Height / 2;
    }
    graphics.DrawImageUnscaled(left, 0, num2);
    graphics.DrawImageUnscaled(right, left.Width, y);
  }

  /// <summary>
  /// Frees every bitmap and cancels the main render before switching mode, then resets zoom to
  /// 100%.
  /// </summary>
  public void SetFitMode(FitMode mode)
  {
    SetTransitionEnabled(true);
    if (mainWorker.IsBusy)
    {
      mainWorker.CancelAsync();
    }
    fitMode = mode;
    zoomPercent = 0;
  }

  /// <summary>
  /// Both setters also reset the fallback page sizes; fit_auto then re-evaluates width fitting.
  /// </summary>
  public void SetViewportSize(double width, double height)
  {
    OriginalWindowHeight = height;
    OriginalWindowWidth = width;
    if (fitMode == FitMode.fit_auto)
    {
      UpdateFitWidthFromWindow();
    }
  }

  /// <summary>
  /// sessionVersion is bumped on every call, even when already closed, so renders in flight always
  /// discard their work. Streams, native documents and the engine are released only once per open.
  /// </summary>
  public void CloseDocument()
  {
    lock (syncRoot)
    {
      sessionVersion++;
      if (!isClosed)
      {
        isClosed = true;
        StreamRegistry.DisposeAll();
        foreach (BookState.PageHandle value in BookSession.Handles().Values)
        {
          renderer.CloseDocument(value.GetHandle());
        }

        renderer.ReleaseEngine();
        BookSession.Handles().Clear();
      }
    }

    SetTransitionEnabled(true);
    Pages.Clear();
    pendingPage = -1;
  }

  public bool IsFullScreenMode()
  {
    return isFullScreen;
  }

  public void SetFitWidth(bool fullScreen)
  {
    isFullScreen = fullScreen;
  }

  /// <summary>
  /// Flips the mode, converts the position to the index InitializeView expects, then closes and
  /// rebuilds. Double to single: spread 3 becomes 7, clamped to PageCount. Single to double: page 4
  /// becomes 5, which InitializeView turns into spread 5/2+1 = 3.
  /// </summary>
  public void ToggleDoublePageMode()
  {
    IsDoublePageMode = !IsDoublePageMode;
    readerState.PageGroup = BookSession.TotalPages;
    int num = currentPage;
    if (!IsDoublePageMode)
    {
      num = currentPage * 2 + 1;
      if (num > readerState.PageCount)
      {
        num = readerState.PageCount;
      }
      readerState.CurrentPageIndex = num;
    }
    else
    {
      readerState.CurrentPageIndex = currentPage + 1;
    }

    CloseDocument();
    readerState.DoublePageMode = IsDoublePageMode;
    readerState.fitMode = fitMode;
    readerState.CurrentReadMode = CurrentReadMode;
    InitializeView(readerState, ViewHost);
    RaisePropertyChanged("");
    RaisePropertyChanged("");
    ViewHost.SetPageVisibleState(currentPage, false);
  }

  /// <summary>
  /// The index must be a valid position in the loaded table of contents; the host is sent that
  /// entry's page number.
  /// </summary>
  public void SetTransitionTime(int tocIndex)
  {
    PdfToc pdfToc = tocEntries[tocIndex];
    ViewHost.SetPageVisibleState(pdfToc.PageNumber, false);
  }

  /// <summary>
  /// Index 0 and out-of-range indices are ignored, as are group header entries, which carry the
  /// same status text BuildStructureEntries gives headers. The detail's title chooses which host
  /// call shows the labels.
  /// </summary>
  public void GoToPage(int entryIndex)
  {
    if (entryIndex <= 0 || entryIndex >= structureEntries.Count)
    {
      return;
    }

    StatusMessageBuilder entry = structureEntries[entryIndex];
    if (entry.GetStatusText() == CallerCheck.anw(1061108071))
    {
      return;
    }

    if (entry.GetDetail().Title == CallerCheck.anw(1061117817))
    {
      ViewHost.SetLabelsVisible(structureModel.Title + entry.GetDetail().Message, entry.GetDetail().Message, true);
    }
    else if (entry.GetDetail().Title == CallerCheck.anw(1061117811))
    {
      ViewHost.SetLabels(structureModel.Title + entry.GetDetail().Message, entry.GetDetail().Message);
    }
    else if (entry.GetDetail().Title == CallerCheck.anw(1061117807))
    {
      string text = entry.GetDetail().Category + "" + settings.GetCurrentUser();
      ViewHost.SetLabelsVisible(text, string.Empty, false);
    }
  }

  /// <summary>
  /// Reads the structure from the book folder's cache file when present; otherwise downloads it,
  /// writes it there for next time, and parses the download.
  /// </summary>
  private async void LoadStructureAsync()
  {
    if (!readerState.CurrentBook.HasStruct)
    {
      return;
    }
    string text = readerState.BookFolder + "\\structure";
    string text2 = text + "\\structure.json";
    string s = FileUtils.ReadFileText(text2);
    if (!string.IsNullOrEmpty(s) && s.Length > 0)
    {
      structureModel = new ModelImporter(s);
    }
    else
    {
      string text3 = await repository.GetBookStructureAsync(BookSession.Book().BookID);
      Directory.CreateDirectory(text);
      FileUtils.WriteFileText(text3, text2);
      structureModel = new ModelImporter(text3);
    }

    BuildStructureEntries();
  }

  /// <summary>
  /// Sorts the entries already in the list by group number, then appends, for each group whose
  /// number is at most totalPages, a header followed by one entry per chapter. The built messages
  /// go to the host.
  /// </summary>
  private void BuildStructureEntries()
  {
    structureEntries = structureEntries.OrderBy(entry => entry.GetErrorCode()).ToList();
    for (int i = 0; i < structureModel.Groups.Count(); i++)
    {
      if (structureModel.Groups[i].IntValue01 <= totalPages)
      {
        StatusMessageBuilder header = new StatusMessageBuilder();
        header.SetStatusText(CallerCheck.anw(1061108071));
        header.SetErrorCode(structureModel.Groups[i].IntValue01);
        structureEntries.Add(header);
        for (int idx = 0; idx < structureModel.Groups[i].ChapterEntries.Count(); idx++)
        {
          StatusMessageBuilder chapter = new StatusMessageBuilder();
          chapter.SetStatusText(structureModel.Groups[i].ChapterEntries[idx].Title);
          chapter.SetErrorCode(structureModel.Groups[i].IntValue01);
          chapter.SetDetail(structureModel.Groups[i].ChapterEntries[idx]);
          structureEntries.Add(chapter);
        }
      }
    }

    List<string> list = new List<string>();
    foreach (StatusMessageBuilder item in structureEntries)
    {
      list.Add(item.BuildMessage());
    }

    if (!list.IsEmpty())
    {
      HasStruct = true;
    }

    ViewHost.ShowFilters(list);
  }

  /// <summary>
  /// Saves reading progress. The index becomes a one-based source page, for example spread 3 in
  /// double-page mode becomes 7, clamped to PageCount. The open date goes to the alternate field
  /// for doc-type alternates, and with reader set the position is also sent to the server. Returns
  /// the local save result.
  /// </summary>
  public bool CanNavigate(bool reader)
  {
    if (readerState == null)
    {
      return false;
    }
    Book book = repository.GetBook(readerState.CurrentBook.BookID);
    book.HasNewEdition = false;
    int num = currentPage;
    if (IsDoublePageMode)
    {
      num = currentPage * 2;
    }

    num++;
    if (num > readerState.PageCount)
    {
      num = readerState.PageCount;
    }

    book.CurrentPagePdf = num;
    book.CurrentPage = num;
    var newLastOpenDate = AppUtilities.FormatDate(DateTime.Now, "yyyy-MM-dd HH:mm:ss");
    if (book.AlterIsAvailable && book.AlterFileType == "doc")
    {
      book.LastOpenDateAlter = newLastOpenDate;
    }
    else
    {
      book.LastOpenDate = newLastOpenDate;
    }

    bool result = repository.SaveBook(book);
    if (reader)
    {
      SyncNewEdition(book);
    }

    BookSession.Book(book);
    repository.GetSyncOptions().Invoke();
    return result;
  }

  /// <summary>
  /// With page sync on, also reports the seconds read and the tracker's page count, then resets
  /// that count; otherwise only the page is sent.
  /// </summary>
  private async void SyncNewEdition(Book book)
  {
    if (settings.GetCurrentUser().IsSyncReadingPage == 1)
    {
      int seconds = (int)Math.Round(ReadingTimer.Instance.StopTimer(ReadingTimer.CONTROLLER_PDF));
      int pageCount = pageTracker != null ? pageTracker.ReadingPageCount : 0;
      pageTracker?.ResetCount();
      await repository.SetCurrentReadingPageAsync(book.BookID, book.CurrentPage.ToString(), string.Empty, string.Empty, seconds, pageCount);
      return;
    }
    await repository.SetCurrentReadingPageAsync(book.BookID, book.CurrentPage.ToString(), string.Empty, string.Empty);
  }

  /// <summary>
  /// The title comes from the visible page label and the page is stored zero-based; it is saved and
  /// shown only if BookSession accepts it.
  /// </summary>
  public void AddBookmark()
  {
    string text = "" + currentPagesLabel;
    BookState.BookmarkEntry entry = new()
    {
      title = text,
      pageNumber = currentPage
    };
    if (BookSession.AddBookmark(entry))
    {
      SaveBookmarks();
      RefreshBookmarks();
    }
  }

  /// <summary>
  /// Each host item gets remove and retitle callbacks that find a bookmark by its title.
  /// </summary>
  private void RefreshBookmarks()
  {
    ViewHost.SetBookmarks(BookSession.Bookmarks().ConvertAll(ToBookItem));
  }

  /// <summary>
  /// Renames the first bookmark with a matching title and saves and refreshes only when one is
  /// found.
  /// </summary>
  private bool RetitleBookmark(string oldTitle, string newTitle)
  {
    BookState.BookmarkEntry entry = BookSession.Bookmarks().Find(nn => nn.title == oldTitle);
    if (entry != null)
    {
      entry.title = newTitle;
      SaveBookmarks();
      RefreshBookmarks();
      return true;
    }
    return false;
  }

  private bool RemoveBookmark(string title)
  {
    BookState.BookmarkEntry entry = BookSession.Bookmarks().Find(nn => nn.title == title);
    if (entry != null)
    {
      BookSession.RemoveBookmark(entry);
      SaveBookmarks();
      RefreshBookmarks();
      return true;
    }
    return false;
  }

  /// <summary>
  /// Steps the angle through 0, 90, 180 and 270 and marks 90 and 270 as sideways, then frees every
  /// bitmap and forces a full re-render.
  /// </summary>
  public void Rotate()
  {
    SetRotation(GetRotation() + 90);
    if (GetRotation() >= 360)
    {
      SetRotation(0);
    }
    if (GetRotation() == 90 || GetRotation() == 270)
    {
      SetRotatedSideways(true);
    }
    else
    {
      SetRotatedSideways(false);
    }

    SetTransitionEnabled(true);
    SetLayout(true, -1, false);
  }

  /// <summary>
  /// Stores the bookmark list as JSON on the book and saves the book.
  /// </summary>
  private void SaveBookmarks()
  {
    BookSession.Book().PdfBookmarks = JsonConvert.SerializeObject(BookSession.Bookmarks());
    repository.SaveBook(BookSession.Book());
  }

  public void SetPageIndex(int bookmarkIndex)
  {
    if (bookmarkIndex >= 0 && bookmarkIndex < BookSession.Bookmarks().Count)
    {
      int num = BookSession.Bookmarks()[bookmarkIndex].pageNumber;
      // The bookmark keeps the zero-based page; SetPageVisibleState takes a one-based page.
      ViewHost.SetPageVisibleState(num + 1, false);
    }
  }

  private BookItem ToBookItem(BookState.BookmarkEntry entry)
  {
    return new BookItem(entry.title, true, RemoveBookmark, RetitleBookmark);
  }

  /// <summary>
  /// JSON shape of the size cache; LoadSizeCache rejects the file when edition or page_count differ
  /// from the open book.
  /// </summary>
  private sealed class SizeCacheFile
  {
    [JsonProperty("edition")]
    public int Edition;

    [JsonProperty("page_count")]
    public int PageCount;

    [JsonProperty("sizes")]
    public Dictionary<int, double[]> PageSizes = new Dictionary<int, double[]>();
  }
}
