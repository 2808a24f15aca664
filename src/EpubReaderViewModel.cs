/*
 * Runs an EPUB reader screen. It holds the reader's settings and page or scroll state, binds to a
 * reader view, and opens a book in stages: it extracts the downloaded archive once, reads the
 * container and package, loads the table of contents and bookmarks, then renders the current
 * chapter to HTML for the view. The view reports scroll and page changes back through
 * UpdateProgress and SaveChapterPosition. The reading position is stored as a chapter index plus a
 * 0–10000 fraction, saved locally and, depending on the user's sync setting, sent to the book
 * repository with session time and pages read. The load chain reads readerView and openBookArgs,
 * which BindPage sets before it starts loading.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using App.Views;
using FluentResults;
using valtara.Business.MyBook.Model;
using valtara.Business.ReadingStats;
using valtara.DataAccess.Database.MyBookDB;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using valtara.UI.Epub;
using Newtonsoft.Json;

public sealed partial class EpubReaderViewModel : NotifyingModel, IReaderView
{
    /// <summary>
    /// Repository used to fetch books and viewer options, open a book for remote position sync,
    /// push reading pages and run library sync.
    /// </summary>
    private IBookRepository bookRepository = ServiceRegistry.GetAccountProvider();

    /// <summary>
    /// Used only by SaveBookLocally, which stores the book as a row under the current user name.
    /// </summary>
    private readonly BookRepository localBookRepository = new BookRepository();

    /// <summary>
    /// Written into the CSS height, in px, that GetLayoutStyle emits for horizontal mode.
    /// </summary>
    public int PageNumber;

    /// <summary>
    /// Formatted into the stylesheet built by BuildReaderHtml.
    /// </summary>
    public int PageSpacing;

    /// <summary>
    /// Padding in px that GetLayoutStyle applies in vertical scroll mode.
    /// </summary>
    public int VerticalSpacing = 10;

    /// <summary>
    /// Passed as the direction argument to LoadChapter on forward moves, and on backward moves when
    /// the reverse step is not requested.
    /// </summary>
    public int StepSize;

    /// <summary>
    /// Passed to LoadChapter instead of StepSize when SetPageVisible moves back one chapter with
    /// useReverseStep set.
    /// </summary>
    public int ReverseStep = -1;

    public int UnsetPageIndex = -2;

    public int UnsetChapterIndex = -3;

    public int UnsetOffset = -4;

    /// <summary>
    /// Receives the direction argument of the last LoadChapter call.
    /// </summary>
    public int SavedProgress = -2;

    /// <summary>
    /// CurrentFilePath and CurrentHtml are replaced on every LoadChapter with the chapter file path
    /// and its rendered, trimmed HTML.
    /// </summary>
    public string CurrentFilePath = string.Empty;

    public string CurrentHtml = string.Empty;

    private int currentPage;

    private int totalPage;

    private int progress;

    private int totalProgress;

    private bool fullScreenMode;

    private bool showMenuBar = true;

    private string currentFont = "Batang";

    private string fontSize = "Font_Size_Big";

    /// <summary>
    /// Can read the static settingsStore here because static initializers finish before any
    /// instance is constructed, even though settingsStore is declared further down.
    /// </summary>
    private ReadingTheme currentTheme = ThemeHelper.ParseThemeInvariant(settingsStore.GetCurrentUser().ColorMode);

    private PageDirection currentReadMode;

    private bool doublePageMode;

    private bool doublePageWindow;

    public bool EnableReaderTransition = true;

    public bool EnableOriginalFont = true;

    private string chapterName;

    private bool hideChangeChapterButton = true;

    private bool windowsBelow8;

    /// <summary>
    /// Created anew on each ShowPage from the viewer options, and used by both LoadChapter and
    /// RenderChapter to turn chapter bytes into HTML.
    /// </summary>
    public CoreSession epubRenderer;

    /// <summary>
    /// Folder the archive is extracted into: the book folder plus the archive file name without its
    /// extension.
    /// </summary>
    private string bookRootPath;

    public ViewerOptions openBookArgs;

    public Book CurrentBook;

    /// <summary>
    /// Directory part of the package path, with its trailing separator, or empty when the package
    /// sits at the extraction root. Chapter locations are resolved relative to it.
    /// </summary>
    private string packageFolder;

    public List<TocNode> TocEntries;

    public List<PackInfo> Bookmarks = new List<PackInfo>();

    /// <summary>
    /// Spine items of the loaded package. A chapter index is an index into its item list.
    /// </summary>
    private ItemCatalog catalog;

    public IBookView readerView;

    private string originFolderName = CallerCheck.anw(1061108303);

    /// <summary>
    /// This folder and originResourceFolderPath lie under the application base directory, and
    /// PrepareDirectories copies both beside every chapter that is opened.
    /// </summary>
    private string resourceFolderPath = AppDomain.CurrentDomain.BaseDirectory + CallerCheck.anw(1061108323);

    private string originResourceFolderPath = AppDomain.CurrentDomain.BaseDirectory + CallerCheck.anw(1061108100);

    public int ChapterCount;

    public string SourceFilePath;

    public string CustomFontName = string.Empty;

    /// <summary>
    /// Index into the catalog items of the chapter on screen. Link resolution, bookmarks and
    /// position saving all read it.
    /// </summary>
    public int currentChapterIndex;

    /// <summary>
    /// ScrollTop, ScrollHeight and ScrollOffset are set only by UpdateProgress. They drive the
    /// vertical progress text, TotalProgress and the end-of-book check.
    /// </summary>
    public double ScrollTop;

    public double ScrollHeight;

    public int ScrollOffset;

    /// <summary>
    /// Collects chapter changes and progress for the current session. It is ended, read and reset
    /// each time a synced position is saved.
    /// </summary>
    internal EpubPageCountTracker readingTracker = new EpubPageCountTracker();

    /// <summary>
    /// Lets GoToNextPageAsync show its prompt only once per BindPage.
    /// </summary>
    private bool reviewPromptShown;

    /// <summary>
    /// Blocks a second finish attempt while one is running. It is cleared again when the attempt
    /// fails, so a later call can retry.
    /// </summary>
    private bool finishInProgress;

    public bool HasOriginalFont;

    /// <summary>
    /// Set by the first load error and never cleared. Further errors are not shown again, and
    /// SaveReadingPosition does nothing afterwards, so a broken load does not overwrite the stored
    /// position.
    /// </summary>
    private bool loadFailed;

    /// <summary>
    /// Loads persisted settings first, so the version check runs with the properties already
    /// filled.
    /// </summary>
    public EpubReaderViewModel()
    {
        LoadSettings();
        DetectWindowsVersion();
    }

    /// <summary>
    /// Shared by every instance. Most setters write their new value straight back through it
    /// without awaiting.
    /// </summary>
    private static IAsyncOperations settingsStore = ServiceRegistry.GetHostProvider();

    /// <summary>
    /// Step values for SetPageVisible. BackwardStep is also the value that selects ReverseStep.
    /// </summary>
    public static int BackwardStep = -1;

    public static int ForwardStep = 1;

    public static bool ReaderFlag = false;

    /// <summary>
    /// Base selectors that BuildSelectorList combines with a suffix.
    /// </summary>
    private static readonly string[] CssSelectors = new string[]
    {
        CallerCheck.anw(1061108516),
        CallerCheck.anw(1061108144),
        CallerCheck.anw(1061108134),
        CallerCheck.anw(1061108138),
        CallerCheck.anw(1061108188),
        CallerCheck.anw(1061108163),
        CallerCheck.anw(1061108524),
        CallerCheck.anw(1061108170)
    };

    /// <summary>
    /// Joins each base selector followed by a space and the suffix. For selectors x and y, suffix
    /// "a" gives "x a,y a", and the empty suffix gives "x ,y ".
    /// </summary>
    private static readonly string AllSelectors = BuildSelectorList(string.Empty);

    private static readonly string LinkSelectors = BuildSelectorList("a");

    /// <summary>
    /// Each tag becomes one line-height rule in ContentTagRules and one entry in
    /// ContentTagSelectors.
    /// </summary>
    private static readonly string[] ContentTags = new string[]
    {
        CallerCheck.anw(1061108516),
        CallerCheck.anw(1061108524),
        CallerCheck.anw(1061108163),
        CallerCheck.anw(1061108188),
        CallerCheck.anw(1061108051),
        CallerCheck.anw(1061108058),
        CallerCheck.anw(1061108033),
        CallerCheck.anw(1061108144),
        CallerCheck.anw(1061108040),
        CallerCheck.anw(1061108138),
        CallerCheck.anw(1061108134),
        CallerCheck.anw(1061108071),
        CallerCheck.anw(1061108074),
        CallerCheck.anw(1061107869),
        CallerCheck.anw(1061107840),
        CallerCheck.anw(1061107891),
        CallerCheck.anw(1061108170),
        CallerCheck.anw(1061107874),
        CallerCheck.anw(1061107924),
        CallerCheck.anw(1061107931),
        CallerCheck.anw(1061107906),
        CallerCheck.anw(1061107913),
        CallerCheck.anw(1061107952),
        CallerCheck.anw(1061107943),
        CallerCheck.anw(1061107950),
        CallerCheck.anw(1061107733)
    };

    /// <summary>
    /// A prefix followed by one "tag { line-height: inherit; }" rule per tag, concatenated without
    /// separators.
    /// </summary>
    private static readonly string ContentTagRules = CallerCheck.anw(1061107740) + string.Concat(ContentTags.Select(FormatTagRule));

    /// <summary>
    /// Non-empty tags joined by a separator string, for use as a selector list.
    /// </summary>
    private static readonly string ContentTagSelectors = string.Join(CallerCheck.anw(1061128334), ContentTags.Where(IncludeTagSelector).Select(FormatTagSelector));

    /// <summary>
    /// Extraction tasks keyed by full target path, ignoring case. Concurrent opens of the same book
    /// share one task, and ExtractBookAsync removes the entry when it ends.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Lazy<Task<bool>>> ExtractionTasks = new ConcurrentDictionary<string, Lazy<Task<bool>>>(StringComparer.OrdinalIgnoreCase);

    public int CurrentPage
    {
        get
        {
            return currentPage;
        }
        set
        {
            // Progress is one-based. Page index 0 shows as progress 1.
            currentPage = value;
            Progress = currentPage + 1;
            RaisePropertyChanged("CurrentPageDisplay");
            RaisePropertyChanged("ChapterProgress");
        }
    }

    public int TotalPage
    {
        get
        {
            return totalPage;
        }
        set
        {
            totalPage = value;
            // Keeps TotalProgress in step with the page count for horizontal mode.
            TotalProgress = TotalPage;
            RaisePropertyChanged("TotalPageDisplay");
            RaisePropertyChanged("ChapterProgress");
        }
    }

    public int Progress
    {
        get
        {
            return progress;
        }
        set
        {
            progress = value;
            RaisePropertyChanged("ProgressDisplay");
            RaisePropertyChanged(nameof(Progress));
        }
    }

    public int TotalProgress
    {
        get
        {
            // In vertical mode this returns the scrollable range, truncating both values before
            // subtracting. For example, 5000.7 and 800.2 give 5000 - 800 = 4200. The stored value
            // is ignored in this mode.
            if (CurrentReadMode == PageDirection.Vertical)
            {
                return (int)ScrollHeight - (int)ScrollTop;
            }
            return totalProgress;
        }
        set
        {
            totalProgress = value;
            RaisePropertyChanged("TotalProgressDisplay");
            RaisePropertyChanged(nameof(TotalProgress));
        }
    }

    public bool FullScreenMode
    {
        get
        {
            return fullScreenMode;
        }
        set
        {
            fullScreenMode = value;
            RaisePropertyChanged(nameof(FullScreenMode));
            RaisePropertyChanged(nameof(FullScreenModeDisplay));
            RaisePropertyChanged(nameof(FullScreenModeImage));
            // Persisted as 1 or 0, the form LoadSettings compares against.
            settingsStore.SetFullScreenModeAsync(value ? 1 : 0);
        }
    }

    public bool isShowMenuBar
    {
        get
        {
            return showMenuBar;
        }
        set
        {
            showMenuBar = value;
            RaisePropertyChanged(nameof(isShowMenuBar));
        }
    }

    public string CurrentFont
    {
        get
        {
            return currentFont;
        }
        set
        {
            currentFont = value;
            RaisePropertyChanged(nameof(CurrentFont));
        }
    }

    public string FontSize
    {
        get
        {
            return fontSize;
        }
        set
        {
            fontSize = value;
            RaisePropertyChanged(nameof(FontSize));
        }
    }

    public ReadingTheme CurrentTheme
    {
        get
        {
            return currentTheme;
        }
        set
        {
            currentTheme = value;
            // Persisted as the enum name, which LoadSettings parses back.
            settingsStore.SetColorModeAsync(currentTheme.ToString());
            RaisePropertyChanged(nameof(ThemeDisplay));
            RaisePropertyChanged(nameof(ThemeImage));
            RaisePropertyChanged(nameof(CurrentTheme));
        }
    }

    public string ThemeDisplay => StringExtensions.Translate(CurrentTheme.ToString());

    /// <summary>
    /// The image file name embeds the enum name, so each theme needs a matching
    /// Theme_&lt;name&gt;.png resource.
    /// </summary>
    public string ThemeImage => $"pack://application:,,,/UI;component/Page/Epub/Image/Theme/Theme_{CurrentTheme}.png";

    public PageDirection CurrentReadMode
    {
        get
        {
            return currentReadMode;
        }
        set
        {
            currentReadMode = value;
            RaisePropertyChanged(nameof(CurrentReadMode));
            RaisePropertyChanged(nameof(ReadModeDisplay));
            // Both double-page properties depend on the read mode, so they are announced here too.
            RaisePropertyChanged(nameof(IsDoublePageAvailable));
            RaisePropertyChanged(nameof(IsDoublePageActive));
        }
    }

    public bool IsDoublePageMode
    {
        get
        {
            return doublePageMode;
        }
        set
        {
            doublePageMode = value;
            RaisePropertyChanged(nameof(IsDoublePageActive));
            // Raises only IsDoublePageActive before persisting the flag.
            settingsStore.SetDoublePageModeAsync(value);
        }
    }

    public bool IsDoublePageWindow
    {
        get
        {
            return doublePageWindow;
        }
        set
        {
            doublePageWindow = value;
            RaisePropertyChanged(nameof(IsDoublePageWindow));
            RaisePropertyChanged(nameof(IsDoublePageAvailable));
        }
    }

    /// <summary>
    /// Double-page layout is possible only in horizontal mode and when the window has been marked
    /// wide enough through IsDoublePageWindow.
    /// </summary>
    public bool IsDoublePageAvailable => CurrentReadMode == PageDirection.Horizontal && IsDoublePageWindow;

    public bool IsDoublePageActive => IsDoublePageMode && IsDoublePageAvailable;

    public string ReadModeDisplay
    {
        get
        {
            if (CurrentReadMode != PageDirection.Vertical)
            {
                return StringExtensions.Translate("ReaderMenu_ReadModeHorizontal");
            }
            return StringExtensions.Translate("ReaderMenu_ReadModeVertical");
        }
    }

    /// <summary>
    /// The image index is the numeric enum value, for example Menu_ModeRead_00.png for value 0.
    /// </summary>
    public string ReadModeImage => $"pack://application:,,,/UI;component/Page/Epub/Image/Menu/Menu_ModeRead_0{(int)CurrentReadMode}.png";

    public string FullScreenModeDisplay
    {
        get
        {
            if (!FullScreenMode)
            {
                return StringExtensions.Translate("ReaderMenu_FullScreenOn");
            }
            return StringExtensions.Translate("ReaderMenu_FullScreenOff");
        }
    }

    public string FullScreenModeImage
    {
        get
        {
            if (!FullScreenMode)
            {
                return "pack://application:,,,/UI;component/Page/Epub/Image/Menu/Menu_FullScreenMode_01.png";
            }
            return "pack://application:,,,/UI;component/Page/Epub/Image/Menu/Menu_FullScreenModeOff.png";
        }
    }

    public string ReviewText => StringExtensions.Translate("ReaderMenu_Review");

    public string BookmarkText => StringExtensions.Translate("ReaderMenu_Bookmark");

    public string ShareText => StringExtensions.Translate("ReaderMenu_Share");

    public string TOCDisplay => StringExtensions.Translate("PageEReader_StackMenuPanel_TitleMenuText_TOC");

    public string TOCHeaderName => StringExtensions.Translate("PageEReader_StackMenuPanel_TitleTextTOC");

    public bool isVisibleReview => true;

    public string ChapterName
    {
        get
        {
            return chapterName;
        }
        set
        {
            chapterName = value;
            RaisePropertyChanged(nameof(ChapterName));
        }
    }

    public string ChapterProgress
    {
        get
        {
            // Turns the zero-based page into a one-based page capped at TotalPage. CurrentPage 9
            // with TotalPage 9 gives 10, capped to 9, so the text is "9/9".
            int num = CurrentPage + 1;
            if (num > TotalPage)
            {
                num = TotalPage;
            }
            if (CurrentReadMode == PageDirection.Horizontal)
            {
                return $"{num}/{TotalPage}";
            }
            // ScrollOffset over the scrollable range, as a percentage. Offset 1500 with
            // ScrollHeight 4000 and ScrollTop 1000 gives 1500/3000 = 50%. The division is in
            // doubles, so a zero range gives infinity or NaN rather than an exception, and the
            // checks below return before that value is used.
            double num2 = Math.Round(ScrollOffset / (ScrollHeight - ScrollTop) * 100.0);
            // Both values zero means no scroll report has arrived yet.
            if (ScrollHeight == 0.0 && ScrollTop == 0.0)
            {
                return "0/0%";
            }
            if (ScrollHeight - ScrollTop == 0.0)
            {
                return "**%";
            }
            return $"{(int)num2}%";
        }
    }

    public bool IsHideChangeChapterButton
    {
        get
        {
            return hideChangeChapterButton;
        }
        set
        {
            hideChangeChapterButton = value;
            RaisePropertyChanged(nameof(IsHideChangeChapterButton));
        }
    }

    public bool IsWindowsBelow8
    {
        get
        {
            return windowsBelow8;
        }
        set
        {
            windowsBelow8 = value;
            RaisePropertyChanged(nameof(IsWindowsBelow8));
        }
    }

    public bool isOriginalFontActive => HasOriginalFont && settingsStore.GetCurrentUser().EnableOriginalFont;

    /// <summary>
    /// Resets the per-book prompt and finish flags, then starts loading. ShowPage is async void, so
    /// this returns before the book is open.
    /// </summary>
    public void BindPage(ViewerOptions options, IBookView view)
    {
        readerView = view;
        openBookArgs = options;
        reviewPromptShown = false;
        finishInProgress = false;
        ShowPage(openBookArgs);
    }

    /// <summary>
    /// Opens the bound book: the downloaded archive in the book folder is extracted beside it
    /// (once), its package is read and the current chapter loaded. Any failure is reported once.
    /// </summary>
    public async void ShowPage(ViewerOptions options)
    {
        try
        {
            // GetBook runs before anything else, so CurrentBook is set when ReportLoadError needs
            // it for later failures.
            CurrentBook = GetBook(options.PageIndex);
            // The book folder is the encoded database path, then the user name, then the book id.
            string bookFolder = AppPaths.GetEncodedDatabasePath() + @"\" + settingsStore.GetCurrentUser().UserName + @"\" + CurrentBook.BookID;
            // Takes the first file ending in the archive suffix. First throws when none exists,
            // and that lands in the catch below like any other failure.
            string archivePath = Directory.GetFiles(bookFolder).First(f => f.EndsWith(CallerCheck.GetString(1061144731), StringComparison.OrdinalIgnoreCase));
            // An archive named name.ext in the book folder gives bookFolder\name as the extraction
            // root.
            bookRootPath = bookFolder + @"\" + Path.GetFileNameWithoutExtension(archivePath);
            epubRenderer = new CoreSession(options.Title, options.Subject, options.Keywords, options.Publisher, options.Language);
            // Waits for the shared extraction task. A false result is turned into an exception so
            // it is reported through the same path.
            if (!await EnsureExtractedAsync(archivePath, bookRootPath))
            {
                throw new InvalidDataException("Extraction failed. / " + archivePath);
            }
            await LoadEpubAsync(bookRootPath);
        }
        catch (Exception ex)
        {
            // Any failure in opening, extracting or parsing ends here and is shown at most once
            // per instance.
            ReportLoadError(ex);
        }
    }

    public void LoadSettings()
    {
        CurrentFont = settingsStore.GetCurrentUser().FontFamily ?? "Batang";
        // The browser font is used only when a collection file exists; otherwise it falls back to
        // Batang.
        if (CurrentFont == "BrowserFont" && DocumentHelper.GetLatestCollectionFile().IsEmpty())
        {
            CurrentFont = "Batang";
        }
        // Going through the CurrentTheme and FullScreenMode setters writes the same values
        // straight back to the settings store.
        CurrentTheme = ThemeHelper.ParseThemeInvariant(settingsStore.GetCurrentUser().ColorMode);
        FontSize = DocumentHelper.GetStatusName(settingsStore.GetCurrentUser().FontSize);
        CurrentReadMode = ((settingsStore.GetCurrentUser().IsVerticalScroll != 1) ? PageDirection.Horizontal : PageDirection.Vertical);
        FullScreenMode = settingsStore.GetCurrentUser().isFullScreenMode == 1;
        EnableReaderTransition = settingsStore.GetCurrentUser().EnableReaderTransition == 1;
        EnableOriginalFont = settingsStore.GetCurrentUser().EnableOriginalFont;
        // Set on the field so the setter does not persist the value it has just read.
        doublePageMode = settingsStore.GetCurrentUser().DoublePageMode == 1;
    }

    private void DetectWindowsVersion()
    {
        Version version = new Version(6, 2, 9200, 0);
        // NT platforms at version 6.2.9200 or higher give false. Any other platform, or a lower
        // version, gives true.
        if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= version)
        {
            IsWindowsBelow8 = false;
            return;
        }
        IsWindowsBelow8 = true;
    }

    private string GetFallbackFontFamily()
    {
        // A null setting, and each of the five listed system fonts, map to Batang.
        string text = settingsStore.GetCurrentUser().FontFamily ?? "Batang";
        if (text == "Malgun Gothic" || text == "Arial" || text == "Times New Roman" || text == "Segoe UI" || text == "Georgia")
        {
            text = "Batang";
        }
        return text;
    }

    /// <summary>
    /// Copies three resource trees into the folder of the given chapter file: the resource folder
    /// into the folder itself, the origin resources into EbookOrigin, and the user's CustomStyle
    /// folder into CustomStyle. The user folder is created first so the copy always has a source.
    /// LoadChapter runs this for every chapter.
    /// </summary>
    public void PrepareDirectories(string fileFullpath)
    {
        DirectoryInfo source = new DirectoryInfo(resourceFolderPath);
        DirectoryInfo directory = new DirectoryInfo(Path.GetDirectoryName(fileFullpath));
        AppUtilities.CopyDirectory(source, directory);
        DirectoryInfo sourceDirectory = new DirectoryInfo(originResourceFolderPath);
        DirectoryInfo targetDirectory = new DirectoryInfo(Path.GetDirectoryName(fileFullpath) + "\\EbookOrigin");
        AppUtilities.CopyDirectory(sourceDirectory, targetDirectory);
        string userId = settingsStore.GetCurrentUser().UserID;
        string text = Path.Combine(AppPaths.GetAppRoot(), "CustomStyle", userId);
        Directory.CreateDirectory(text);
        DirectoryInfo sourceDirectory2 = new DirectoryInfo(text);
        DirectoryInfo targetDirectory2 = new DirectoryInfo(Path.GetDirectoryName(fileFullpath) + "\\CustomStyle");
        AppUtilities.CopyDirectory(sourceDirectory2, targetDirectory2);
    }

    private string GetContentFontFamily()
    {
        // With the theme font Helvetica, this gives "\"Helvetica\", Helvetica, serif !important;".
        return "\"" + GetThemeFontFamily() + "\", Helvetica, serif !important;";
    }

    private string GetLayoutStyle()
    {
        // Vertical mode uses padding and a fixed 1.04rem font size. Both horizontal branches emit
        // the same height and page offsets.
        if (CurrentReadMode == PageDirection.Vertical)
        {
            return $"padding: {VerticalSpacing}px;" + "font-size: 1.04rem;";
        }
        if (IsDoublePageActive)
        {
            return "margin-top: 0px;" + $"height: {PageNumber}px;" + "--first-page-offset: 19px; --second-page-offset: 19px;";
        }
        return "margin-top: 0px;" + $"height: {PageNumber}px;" + "--first-page-offset: 19px; --second-page-offset: 19px;";
    }

    /// <summary>
    /// 28 in double-page mode. Otherwise 150 for a landscape main window and 50 for a portrait one,
    /// with 150 when there is no main window.
    /// </summary>
    private int GetPageGap()
    {
        if (IsDoublePageActive)
        {
            return 28;
        }
        MainWindow2 mainWindow = (MainWindow2)System.Windows.Application.Current.MainWindow;
        int val = 150;
        if (mainWindow != null)
        {
            val = mainWindow.ActualWidth > mainWindow.ActualHeight ? 150 : 50;
        }
        return val;
    }

    private static string BuildSelectorList(string a)
    {
        return string.Join(",", CssSelectors.Select((string b) => b + " " + a));
    }

    private static string FormatTagRule(string tag)
    {
        return tag + " { line-height: inherit; }";
    }

    private static bool IncludeTagSelector(string tag)
    {
        return !string.IsNullOrEmpty(tag);
    }

    private static string FormatTagSelector(string tag)
    {
        return tag;
    }

    public string BuildReaderHtml()
    {
        // @font-face block for the selected font. It is blanked while the book's original font is
        // active, so only the book's own fonts apply.
        string text = "@font-face {    font-family: SelectFont;    src: url( '" + DocumentHelper.MapLocalizedLabel(CurrentFont) + CallerCheck.anw(1061106426);
        if (isOriginalFontActive)
        {
            text = string.Empty;
        }
        // Joins fixed stylesheet fragments with the current settings: content font, page spacing,
        // theme colors, layout, page gap, the font face twice, font size at twice and once its rem
        // value, font scale twice, then the tag rules and selector lists.
        return DocumentHelper.GetCollectionFileUrl() + GetContentFontFamily() + CallerCheck.anw(1061106198) +
               string.Format(CallerCheck.anw(1061106208), PageSpacing) + CallerCheck.anw(1061106253) + GetThemeBackgroundColor() +
               CallerCheck.anw(1061106273) + GetLayoutStyle() + CallerCheck.anw(1061106070) +
               string.Format(CallerCheck.anw(1061106093), GetPageGap()) + CallerCheck.anw(1061106165) + text +
               string.Format(CallerCheck.anw(1061107588), 2.0 * GetFontSizeRem()) + CallerCheck.anw(1061107630) + GetThemeTextColor() +
               CallerCheck.anw(1061107677) + text + string.Format(CallerCheck.anw(1061107711), GetFontSizeRem()) +
               CallerCheck.anw(1061107630) + GetThemeTextColor() + CallerCheck.anw(1061106426) +
               string.Format(CallerCheck.anw(1061107480), GetFontScale()) + CallerCheck.anw(1061107503) + ContentTagRules +
               CallerCheck.anw(1061107575) + ContentTagSelectors + CallerCheck.anw(1061107355) +
               string.Format(CallerCheck.anw(1061107480), GetFontScale()) + CallerCheck.anw(1061107330) + text +
               CallerCheck.anw(1061107380) + AllSelectors + CallerCheck.anw(1061107224) + LinkSelectors + CallerCheck.anw(1061107232);
    }

    public string GetThemeBackgroundColor()
    {
        // Matches the enum name exactly. Any other name, or different capitalization, falls back
        // to white.
        switch (CurrentTheme.ToString())
        {
            case "normal":
                return "#FFFFFF";
            case "sepia":
                return "#F4ECD8";
            case "night":
                return "#000000";
            case "dark":
                return "#2B2B2B";
            default:
                return "#FFFFFF";
        }
    }

    private string GetThemeFontFamily()
    {
        // Only "Blue" and "Night" give HelveticaNeue-Light. Every other name, including the
        // lowercase ones the color switches use, gives Helvetica.
        switch (CurrentTheme.ToString())
        {
            case "GreenLight":
                return "Helvetica";
            case "Yellow":
                return "Helvetica";
            case "Blue":
                return "HelveticaNeue-Light";
            case "Night":
                return "HelveticaNeue-Light";
            default:
                return "Helvetica";
        }
    }

    private string GetThemeTextColor()
    {
        // Same names as the background switch. Unmatched names give black text.
        switch (CurrentTheme.ToString())
        {
            case "normal":
                return "#000000";
            case "sepia":
                return "#5B4636";
            case "night":
                return "#BFBFBF";
            case "dark":
                return "#E0E0E0";
            default:
                return "#000000";
        }
    }

    private double GetFontSizeRem()
    {
        double num = 0.16;
        // The factor is 0.16 only for the exact name "MALGUN GOTHIC" with the original font off.
        // Otherwise it is 0.7 × 0.16 = 0.112.
        double num2 = (isOriginalFontActive ? (0.7 * num) : ((!(CurrentFont == "MALGUN GOTHIC")) ? (0.7 * num) : num));
        // The default size is 170 × 0.112 = 19.04, or 27.2 with the 0.16 factor. Unknown names
        // fall back to that default.
        switch (FontSize)
        {
            case "Font_Size_XSmall":
                return 110.0 * num2;
            case "Font_Size_Small":
                return 125.0 * num2;
            case "Font_Size_Middle":
                return 145.0 * num2;
            case "Font_Size_Big":
                return 170.0 * num2;
            case "Font_Size_XBig":
                return 205.0 * num2;
            case "Font_Size_XULarge":
                return 240.0 * num2;
            case "Font_Size_Large":
                return 275.0 * num2;
            case "Font_Size_XLarge":
                return 310.0 * num2;
            case "Font_Size_XXLarge":
                return 340.0 * num2;
            default:
                return 170.0 * num2;
        }
    }

    public double GetFontScale()
    {
        // 1.2 only for the exact name "MALGUN GOTHIC" with the original font off. Every other case
        // gives 2.2.
        if (isOriginalFontActive)
        {
            return 2.2;
        }
        if (CurrentFont == "MALGUN GOTHIC")
        {
            return 1.2;
        }
        return 2.2;
    }

    public ItemCatalog GetCatalog()
    {
        return catalog;
    }

    /// <summary>
    /// Resolves href against the current chapter's location, then tries an exact normalized-path
    /// match before a file-name-only match. It returns -1 for an empty href, an empty catalog, an
    /// unresolvable path or no match.
    /// </summary>
    public int FindChapterIndex(string href)
    {
        if (string.IsNullOrEmpty(href))
        {
            return -1;
        }
        ItemCatalog obj = GetCatalog();
        if (obj == null || obj.GetItems() == null || obj.GetItems().Count == 0)
        {
            return -1;
        }
        // With an out-of-range current index, the link is resolved against an empty base path.
        string currentSpinePath = ((currentChapterIndex >= 0 && currentChapterIndex < obj.GetItems().Count) ? obj.GetItems()[currentChapterIndex].Location() : string.Empty);
        string text = EpubLinkResolver.ResolveRelativePath(currentSpinePath, href);
        if (text.Length == 0)
        {
            return -1;
        }
        for (int i = 0; i < obj.GetItems().Count; i++)
        {
            if (EpubLinkResolver.NormalizePath(obj.GetItems()[i].Location()) == text)
            {
                return i;
            }
        }
        // Fallback for links whose folder differs. "a/ch2.xhtml" and "b/ch2.xhtml" match on
        // "ch2.xhtml", and the first such spine item wins.
        string fileName = EpubLinkResolver.GetFileName(text);
        for (int num = 0; num < obj.GetItems().Count; num++)
        {
            if (EpubLinkResolver.GetFileName(EpubLinkResolver.NormalizePath(obj.GetItems()[num].Location())) == fileName)
            {
                return num;
            }
        }
        return -1;
    }

    /// <summary>
    /// A missing view counts as not closing.
    /// </summary>
    private bool IsViewClosed()
    {
        if (readerView == null || !readerView.IsClosing)
        {
            return false;
        }
        return true;
    }

    private void ReportLoadError(Exception exception)
    {
        if (loadFailed)
        {
            return;
        }
        loadFailed = true;
        // The view gets the book and the exception. CurrentBook may still be null if GetBook
        // itself failed.
        readerView?.ShowBookError(CurrentBook, exception);
    }

    private Task<bool> EnsureExtractedAsync(string archivePath, string targetFolder)
    {
        // The normalized path is the cache key, so different spellings of the same folder share
        // one task.
        string fullPath = Path.GetFullPath(targetFolder);
        Func<Task<bool>> lazy = delegate
        {
            return ExtractBookAsync(archivePath, targetFolder, fullPath);
        };
        // GetOrAdd can build more than one Lazy under a race, but only the stored one is returned.
        // ExecutionAndPublication then starts ExtractBookAsync once per entry, so every caller
        // awaits the same task.
        return ExtractionTasks.GetOrAdd(fullPath, (string _) => new Lazy<Task<bool>>(lazy, LazyThreadSafetyMode.ExecutionAndPublication)).Value;
    }

    private static async Task<bool> ExtractBookAsync(string archivePath, string targetFolder, string cacheKey)
    {
        try
        {
            // A folder counts as already extracted only once it holds the ".complete" marker, so
            // an unpack that was cut short is run again (files already there are kept).
            if (await Task.Run(() => File.Exists(Path.Combine(targetFolder, ".complete"))))
            {
                return true;
            }
            // The marker is written only after a successful extraction. A false result leaves the
            // folder unmarked, so the next open tries again.
            bool extracted = await new ZipExtractor(archivePath).ExtractArchiveAsync(targetFolder, archivePath);
            if (extracted)
            {
                File.WriteAllText(Path.Combine(targetFolder, ".complete"), string.Empty);
            }
            return extracted;
        }
        finally
        {
            // Removing the entry on every exit means later opens check the marker again instead of
            // reusing a finished or failed task.
            ExtractionTasks.TryRemove(cacheKey, out Lazy<Task<bool>> value);
        }
    }

    private async Task LoadEpubAsync(string bookFolder)
    {
        // The standard EPUB container file that points at the package document. Without it the
        // folder is rejected.
        string text = bookFolder + "\\META-INF\\container.xml";
        if (!File.Exists(text))
        {
            throw new InvalidDataException("File not found. / " + bookFolder);
        }
        ManifestReader manifestReader = new ManifestReader();
        try
        {
            // A NullReferenceException while reading the container is treated as an unexpected
            // media type and rethrown as InvalidDataException.
            await manifestReader.TryLoadAsync(text);
        }
        catch (NullReferenceException innerException)
        {
            throw new InvalidDataException("Doesn't match mediaType.", innerException);
        }
        catalog = new ItemCatalog();
        // The package path from the container is joined to the book folder with a separator, and
        // the book id is passed along.
        await catalog.LoadAsync(bookFolder + CallerCheck.anw(1061137075) + manifestReader.GetFirstAttribute(), openBookArgs.PageIndex.ToString());
        // When the package path contains the separator, packageFolder is everything before its
        // last '/', plus the separator. Otherwise chapter locations are taken from the extraction
        // root.
        if (manifestReader.GetFirstAttribute().Contains(CallerCheck.anw(1061137075)))
        {
            packageFolder = manifestReader.GetFirstAttribute().Substring(0, manifestReader.GetFirstAttribute().LastIndexOf('/')) + CallerCheck.anw(1061137075);
        }
        else
        {
            packageFolder = string.Empty;
        }
        // The TOC is read from the default item next to the package. Without one, it is an empty
        // list, which later code iterates without a null check.
        if (catalog.GetDefaultItem() != null)
        {
            TocEntries = await TocNode.LoadAsync(bookFolder + CallerCheck.anw(1061137075) + packageFolder + catalog.GetDefaultItem().Location());
        }
        else
        {
            TocEntries = new List<TocNode>();
        }
        // Either remote call failing only turns the original-font option off; loading continues.
        try
        {
            await RemoteCalls.NotifyAsync(bookFolder);
            HasOriginalFont = await RemoteCalls.CheckAsync(bookFolder);
        }
        catch (Exception)
        {
            HasOriginalFont = false;
        }
        // Stops before touching the view if it started closing during the awaits above.
        if (IsViewClosed())
        {
            return;
        }
        // The TOC and bookmarks reach the view before the chapter opens, and chapter statistics
        // are built last.
        UpdateTocList();
        LoadBookmarks();
        await OpenCurrentChapterAsync();
        await UpdateChapterStatsAsync();
    }

    private List<string> GetStyleSheets(string fileFullpath)
    {
        List<string> list = new List<string>();
        try
        {
            // Returns an empty list for a missing folder or any error during the recursive search.
            if (Directory.Exists(fileFullpath))
            {
                foreach (string pattern in new string[] { "*.css" })
                {
                    string[] files = Directory.GetFiles(fileFullpath, pattern, SearchOption.AllDirectories);
                    list.AddRange(files);
                }
            }
        }
        catch (Exception)
        {
        }
        return list;
    }

    private async Task OpenCurrentChapterAsync()
    {
        int chapterIndex = GetCurrentChapterIndex();
        int pagePosition = GetCurrentPagePosition();
        // With position sync on, the remote position replaces the local one only when the call
        // succeeds, the local date from Edition compares as earlier than the remote reading date,
        // and IsEnabled is false. Missing remote values become 0 and a missing date becomes
        // DateTime.MinValue.
        if (settingsStore.GetCurrentUser().IsSyncReadingPage == 1)
        {
            Result<UserOpenBookResponse> result = await bookRepository.OpenBookAsync(openBookArgs.PageIndex.ToString());
            if (result.IsSuccess)
            {
                int remoteChapter = result.Value.CurrentPageEpub.GetValueOrDefault();
                int remotePosition = result.Value.CurrentPositionEpub.GetValueOrDefault();
                DateTime? readingDate = result.Value.ReadingEpubDate;
                DateTime remoteDate = readingDate.HasValue ? readingDate.GetValueOrDefault() : DateTime.MinValue;
                if (AppUtilities.CompareDates(AppUtilities.ParseDateExact(openBookArgs.Edition, "yyyy-MM-dd HH:mm:ss"), remoteDate) < 0 && !openBookArgs.IsEnabled)
                {
                    chapterIndex = remoteChapter;
                    pagePosition = remotePosition;
                }
            }
        }
        if (IsViewClosed())
        {
            return;
        }
        // The reading timer runs only while sync is on, matching the StopTimer call in
        // SaveReadingPosition.
        if (settingsStore.GetCurrentUser().IsSyncReadingPage == 1)
        {
            ReadingTimer.Instance.StartTimer(ReadingTimer.CONTROLLER_EPUB);
        }
        currentChapterIndex = chapterIndex;
        LoadChapter(currentChapterIndex, pagePosition);
    }

    public async void LoadBook(Book book)
    {
        // Sends only the chapter and page, with no time or page statistics. It is used when
        // position sync is off.
        await bookRepository.SetCurrentReadingPageAsync(book.BookID, string.Empty, book.CurrentChapter.ToString(), book.CurrentPage.ToString());
    }

    public void SaveChapterPosition(int chapterIndex, int pageIndex, double progress, int pageCount)
    {
        // Records the chapter change in the session tracker and counts as user activity for the
        // reading timer.
        readingTracker.ChangeToChapter(chapterIndex, pageIndex, progress, pageCount);
        ReadingTimer.Instance.UserDidInteract();
    }

    private async void SyncReadingSession(Book book, int readingTimeSeconds, int pagesReadCount)
    {
        // Sends the position together with session seconds and pages read. Nothing waits for it.
        await bookRepository.SetCurrentReadingPageAsync(book.BookID, string.Empty, book.CurrentChapter.ToString(), book.CurrentPage.ToString(), readingTimeSeconds, pagesReadCount);
    }

    public void SaveBookLocally(Book book)
    {
        List<MyBookDBTable> rows = new List<MyBookDBTable>();
        // Wraps the single book in a one-row list keyed by the current user name.
        rows.Add(new MyBookDBTable(settingsStore.GetCurrentUser().UserName, book));
        localBookRepository.SaveBooks(rows);
    }

    public void UpdateTocList()
    {
        if (TocEntries != null)
        {
            // Needs readerView. Each node becomes an item with its indent prefixed to its title.
            readerView.UpdateBookList(TocEntries.ConvertAll<BookItem>(ToTocItem));
        }
    }

    public string GetPackageFolder()
    {
        return packageFolder;
    }

    public void LoadBookmarks()
    {
        if (CurrentBook == null)
        {
            // Fetched here when no book is loaded yet, so bookmarks can be read on their own.
            CurrentBook = bookRepository.GetBook(openBookArgs.PageIndex.ToString());
        }
        string text = CurrentBook.EpubBookmarks;
        try
        {
            if (text != null)
            {
                // Stored JSON is read and sorted by chapter, then by position. Text that cannot be
                // read clears the stored bookmarks and saves the book, so the same error does not
                // recur.
                Bookmarks = JsonConvert.DeserializeObject<List<PackInfo>>(text);
                Bookmarks = Bookmarks.OrderBy(a => a.PackIndex).ThenBy(a => a.Position).ToList();
                RefreshBookmarkList();
            }
        }
        catch (Exception)
        {
            CurrentBook.EpubBookmarks = string.Empty;
            SaveBookLocally(CurrentBook);
        }
    }

    private void RefreshBookmarkList()
    {
        readerView.ShowBookList(Bookmarks.ConvertAll(ToBookmarkItem));
    }

    private bool RenameBookmark(string bookmarkId, string name)
    {
        // Matches by display name and acts on the first match. It saves and refreshes on success
        // and returns false when nothing matches.
        PackInfo bookmark = Bookmarks.Find((PackInfo a) => a.GetDisplayName() == bookmarkId);
        if (bookmark != null)
        {
            bookmark.Name = name;
            SaveBookmarks();
            RefreshBookmarkList();
            return true;
        }
        return false;
    }

    private bool DeleteBookmark(string bookmarkId)
    {
        // Same lookup as RenameBookmark. Only the first bookmark with that display name is
        // removed.
        PackInfo bookmark = Bookmarks.Find((PackInfo a) => a.GetDisplayName() == bookmarkId);
        if (bookmark != null)
        {
            Bookmarks.Remove(bookmark);
            SaveBookmarks();
            RefreshBookmarkList();
            return true;
        }
        return false;
    }

    public int GetCurrentChapterIndex()
    {
        // Clamps the stored chapter into 0..count-1 and writes the result back into the book. With
        // an empty catalog the first clamp gives -1 and the second lifts it to 0.
        if (CurrentBook.CurrentChapter >= GetCatalog().GetItems().Count - 1)
        {
            CurrentBook.CurrentChapter = GetCatalog().GetItems().Count - 1;
        }
        if (CurrentBook.CurrentChapter < 0)
        {
            CurrentBook.CurrentChapter = 0;
        }
        // When IsEnabled is set, reading starts at chapter 0 and page 0 whatever is stored.
        if (!openBookArgs.IsEnabled)
        {
            return CurrentBook.CurrentChapter;
        }
        return 0;
    }

    public int GetCurrentPagePosition()
    {
        if (!openBookArgs.IsEnabled)
        {
            return CurrentBook.CurrentPage;
        }
        return 0;
    }

    public string GetPageText(int chapterIndex)
    {
        string text = "PageEReader_StackMenuPanel_TOCChapterNo";
        TocNode match = null;
        // Searches each TOC tree for a node linking to the chapter's location and stops at the
        // first hit.
        foreach (TocNode item in TocEntries)
        {
            match = item.FindByLink(catalog.GetItems()[chapterIndex].Location());
            if (match != null)
            {
                break;
            }
        }
        if (match != null)
        {
            // A missing, empty or "BlankOnHead" title, or no node at all, returns the localization
            // key itself, untranslated.
            if (match.Title == null || string.Empty.Equals(match.Title) || "BlankOnHead".Equals(match.Title))
            {
                return text;
            }
            return match.Title;
        }
        return text;
    }

    public ViewerOptions FindPage(string bookId, bool refresh = false)
    {
        return bookRepository.GetViewerOptions(bookId, refresh);
    }

    public void SaveFontFamily(string fontFamily)
    {
        settingsStore.SetFontFamilyAsync(fontFamily);
    }

    public void SetOriginalFontEnabled(bool val)
    {
        EnableOriginalFont = val;
        settingsStore.SetOriginalFontAsync(val);
    }

    public void RefreshLibrary()
    {
        bookRepository.GetSyncOptions().Invoke();
    }

    public Book GetBook(string bookId)
    {
        return bookRepository.GetBook(bookId);
    }

    public Book GetBook(int seriesId, int seriesIssueId)
    {
        return bookRepository.GetBook(seriesId, seriesIssueId);
    }

    public void GoToPage(int pageIndex)
    {
        // Stores the given value as the vertical-scroll setting, the one LoadSettings reads into
        // the read mode.
        settingsStore.SetVerticalScrollAsync(pageIndex);
    }

    public void SaveTheme(string theme)
    {
        settingsStore.SetColorModeAsync(theme);
    }

    public void SetFontSize(int lastPage)
    {
        // Stores the given number as the font-size setting.
        settingsStore.SetFontSizeAsync(lastPage);
    }

    /// <summary>
    /// a is the scroll offset, b the scroll top and c the scroll height. Progress takes the raw
    /// offset.
    /// </summary>
    public void UpdateProgress(int a, double b, double c)
    {
        ScrollOffset = a;
        ScrollTop = b;
        ScrollHeight = c;
        Progress = ScrollOffset;
        RaisePropertyChanged("ChapterProgress");
        RaisePropertyChanged("ProgressDisplay");
        RaisePropertyChanged("TotalProgressDisplay");
        RaisePropertyChanged(nameof(TotalProgress));
        // Fraction of the content scrolled, for example offset 1200 of height 4800 gives 0.25. A
        // height of 0 gives 0.
        double progressFraction = c > 0 ? ScrollOffset / c : 0.0;
        readingTracker.UpdateProgress(progressFraction);
        ReadingTimer.Instance.UserDidInteract();
    }

    public bool CanOpenNextPage()
    {
        if (GetCatalog() == null || GetCatalog().GetItems() == null || GetCatalog().GetItems().Count == 0)
        {
            return false;
        }
        // True only on the last chapter. Earlier chapters always give false.
        if (currentChapterIndex + 1 != GetCatalog().GetItems().Count)
        {
            return false;
        }
        if (CurrentReadMode == PageDirection.Vertical)
        {
            // Vertical mode needs the offset plus the top to reach the height. Horizontal mode
            // needs the last page, for example CurrentPage 11 of TotalPage 12.
            return ScrollHeight > 0.0 && (ScrollOffset + ScrollTop >= ScrollHeight);
        }
        return TotalPage > 0 && CurrentPage + 1 >= TotalPage;
    }

    public async void GoToNextPageAsync()
    {
        if (CurrentBook == null || !CanOpenNextPage())
        {
            return;
        }
        // Checks level 2 first. It finishes the book silently once and allows a retry only after a
        // failed attempt.
        if (BookActions.CanMarkAsFinished(CurrentBook, 2))
        {
            if (!finishInProgress)
            {
                finishInProgress = true;
                if (!await BookActions.TryFinishBookSilentlyAsync(CurrentBook))
                {
                    finishInProgress = false;
                }
            }
        }
        else if (BookActions.CanMarkAsFinished(CurrentBook, 1) && !reviewPromptShown)
        {
            reviewPromptShown = true;
            readerView.ShowLoading();
        }
    }

    public async void ResetPageStateAsync()
    {
        // Runs the same silent finish as GoToNextPageAsync, without the end-of-content check. It
        // is called when moving past the last chapter.
        if (CurrentBook == null || !BookActions.CanMarkAsFinished(CurrentBook, 2) || finishInProgress)
        {
            return;
        }
        finishInProgress = true;
        if (!await BookActions.TryFinishBookSilentlyAsync(CurrentBook))
        {
            finishInProgress = false;
        }
    }

    public async void ReloadChapterAsync()
    {
        // Passes the owning window when the view is a Page, otherwise null. The web panel is
        // hidden only when finishing succeeds.
        if (await BookActions.TryFinishBookAsync(readerView is Page page ? Window.GetWindow(page) : null, CurrentBook))
        {
            readerView.HideWebPanel();
        }
    }

    public void RefreshProgress()
    {
        // Saves with remote sync, using the last values from UpdateProgress.
        SaveReadingPosition(true, currentChapterIndex, ScrollOffset, (int)ScrollTop, (int)ScrollHeight);
    }

    public async Task<object> LoadPageAsync(bool syncRemote)
    {
        if (readerView == null)
        {
            // Returns a boxed false when there is no view, and true once the save has been issued.
            return false;
        }
        // The page ratio, scroll top and current page are read from the view and passed as content
        // height, viewport height and scroll position. A negative position is saved as 1.
        double contentHeight = await readerView.ReadPageRatioAsync();
        double viewportHeight = await readerView.ReadScrollTopAsync();
        int scrollPosition = await readerView.ReadCurrentPageAsync();
        if (scrollPosition < 0)
        {
            scrollPosition = 1;
        }
        SaveReadingPosition(syncRemote, currentChapterIndex, scrollPosition, (int)viewportHeight, (int)contentHeight);
        return true;
    }

    private void SaveReadingPosition(bool syncRemote, int chapterIndex, int scrollPosition, int viewportHeight, int contentHeight)
    {
        if (loadFailed)
        {
            return;
        }
        try
        {
            if (CurrentReadMode == PageDirection.Vertical)
            {
                // Position as a fraction of 10000, in integer math. Position 2500 of content 10000
                // gives 2500. Reaching the bottom of the last chapter forces 10000.
                int num2 = contentHeight > 0 ? scrollPosition * 10000 / contentHeight : 0;
                if (scrollPosition + viewportHeight >= contentHeight && chapterIndex + 1 == GetCatalog().GetItems().Count)
                {
                    num2 = 10000;
                }
                CurrentBook.CurrentPage = num2;
            }
            else
            {
                // Page 3 of 8 gives 3 × 10000 / 8 = 3750. The last page of the last chapter forces
                // 10000.
                int num3 = TotalPage > 0 ? CurrentPage * 10000 / TotalPage : 0;
                if (CurrentPage + 1 == TotalPage && chapterIndex + 1 == GetCatalog().GetItems().Count)
                {
                    num3 = 10000;
                }
                CurrentBook.CurrentPage = num3;
            }
            CurrentBook.CurrentChapter = chapterIndex;
            string text = AppUtilities.FormatDate(DateTime.Now, "yyyy-MM-dd HH:mm:ss");
            // The open date goes to the alternate field when an alternate .txt file is in use.
            if (CurrentBook.AlterIsAvailable && CurrentBook.AlterFileType == ".txt")
            {
                CurrentBook.LastOpenDateAlter = text.ToString();
            }
            else
            {
                CurrentBook.LastOpenDate = text.ToString();
            }
            CurrentBook.HasNewEdition = false;
            SaveBookLocally(CurrentBook);
            if (syncRemote)
            {
                // With sync on, the session is closed and its time and page counts are sent, then
                // the tracker is reset for the next session. With sync off, only the position is
                // sent.
                if (settingsStore.GetCurrentUser().IsSyncReadingPage == 1)
                {
                    double progressPercentage;
                    if (CurrentReadMode == PageDirection.Vertical)
                    {
                        progressPercentage = contentHeight > 0 ? (double)scrollPosition / contentHeight : 0.0;
                    }
                    else
                    {
                        progressPercentage = TotalPage > 0 ? (double)CurrentPage / TotalPage : 0.0;
                    }
                    readingTracker.UpdateProgress(progressPercentage);
                    readingTracker.EndSession();
                    int readingTimeSeconds = (int)Math.Round(ReadingTimer.Instance.StopTimer(ReadingTimer.CONTROLLER_EPUB));
                    int pagesReadCount = readingTracker.TotalPagesReadInSession;
                    SyncReadingSession(CurrentBook, readingTimeSeconds, pagesReadCount);
                    readingTracker.Reset();
                }
                else
                {
                    LoadBook(CurrentBook);
                }
            }
            // Runs library sync after every save, with or without remote sync. Any exception in
            // the whole save is ignored.
            RefreshLibrary();
        }
        catch (Exception)
        {
        }
    }

    public Task<byte[]> ReadFileAsync(string filePath)
    {
        // Reads the whole file synchronously and wraps it in a completed task. Any failure gives
        // null.
        try
        {
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                byte[] array = new byte[fileStream.Length];
                fileStream.Read(array, 0, (int)fileStream.Length);
                return Task.FromResult(array);
            }
        }
        catch (Exception)
        {
            return Task.FromResult<byte[]>(null);
        }
    }

    private Book GetNextBook()
    {
        // The next book is the issue with the following SeriesIssueID in the same series. It is
        // null when none exists.
        Book book = ((CurrentBook == null) ? GetBook(openBookArgs.PageIndex) : CurrentBook);
        return GetBook(book.SeriesID, book.SeriesIssueID + 1);
    }

    public async void SetPageVisible(int step, bool useReverseStep)
    {
        // Before the first chapter, a notice is shown. Past the last chapter, a silent finish is
        // attempted, then the position is saved with sync and the next book opens, or a second
        // notice is shown.
        if (currentChapterIndex + step < 0)
        {
            readerView.ShowFirstNotice();
        }
        else if (currentChapterIndex + step >= GetCatalog().GetItems().Count)
        {
            ResetPageStateAsync();
            Book nextBook = GetNextBook();
            if (nextBook != null)
            {
                LoadPageAsync(true);
                readerView.ShowBook(nextBook);
            }
            else
            {
                readerView.ShowSecondNotice();
            }
        }
        else
        {
            currentChapterIndex = currentChapterIndex + step;
            // Moving back with useReverseStep passes ReverseStep. Every other move passes
            // StepSize.
            if (useReverseStep && step == BackwardStep)
            {
                LoadChapter(currentChapterIndex, ReverseStep);
            }
            else
            {
                LoadChapter(currentChapterIndex, StepSize);
            }
        }
    }

    public async void LoadChapter(int index, int direction)
    {
        // Builds the chapter path from the extraction root, the package folder and the spine
        // location.
        string spineHref = GetCatalog().GetItems()[index].Location();
        currentChapterIndex = index;
        string contentFolder = bookRootPath + CallerCheck.anw(1061137075) + GetPackageFolder();
        string text2 = contentFolder + spineHref;
        // Copies the resource folders beside the chapter before rendering.
        PrepareDirectories(text2);
        // File name without folder and extension, for example "Text/ch01.xhtml" gives "ch01".
        int num = spineHref.LastIndexOf('/') + 1;
        int num2 = spineHref.LastIndexOf('.');
        string text3 = spineHref.Substring(num, num2 - num);
        byte[] array = await ReadFileAsync(text2);
        GetPageSize(out var fullWidth, out var fullHeight, out var pad);
        string html = epubRenderer.SendPayload(array, text2, text3, openBookArgs.Title, openBookArgs.Subject, openBookArgs.Keywords, fullWidth, fullHeight, 0, pad, contentFolder);
        // The chapter name reads the TOC at the spine index, and only when that index exists in
        // the TOC.
        if (index >= 0 && index < TocEntries.Count)
        {
            ChapterName = TocEntries[index].Indent + TocEntries[index].Title;
        }
        // Cuts off everything after the last "</body>". The 7 is the length of that tag, so the
        // tag itself is kept.
        int num3 = html == null ? -1 : html.LastIndexOf("</body>");
        if (num3 >= 0)
        {
            html = html.Substring(0, num3 + 7);
        }
        CurrentHtml = html;
        CurrentFilePath = text2;
        string originPath = Path.GetDirectoryName(text2) + CallerCheck.anw(1061127968) + originFolderName;
        readerView.ShowBookStatus(originPath);
        SavedProgress = direction;
        // Empty or null HTML shows a localized open-failure message.
        if (html == null || html.Length == 0)
        {
            readerView.ShowBookTitle("Load_CellMessage_FailEbookOpen");
        }
    }

    private void GetPageSize(out int fullWidth, out int fullHeight, out int pad)
    {
        // Width, height and pad come from Publisher, Language and Edition, each parsed as a
        // timestamp.
        fullWidth = ParseTimestamp(openBookArgs.Publisher);
        fullHeight = ParseTimestamp(openBookArgs.Language);
        pad = ParseTimestamp(openBookArgs.Edition);
    }

    private static int ParseTimestamp(string value)
    {
        CultureInfo cultureInfo = new CultureInfo("ko-KR");
        // Text in the "yyyy-MM-dd HH:mm:ss" form becomes its eight-digit year, month and day
        // number. Missing or unparsable text gives 0.
        if (string.IsNullOrEmpty(value) || !DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss", cultureInfo, DateTimeStyles.None, out var result))
        {
            return 0;
        }
        return int.Parse(result.ToString("yyyyMMdd", cultureInfo));
    }

    /// <summary>
    /// Renders a chapter like LoadChapter, but synchronously and without copying resources. It
    /// returns an empty string for a bad index, a name with no usable extension or a read failure.
    /// </summary>
    private string RenderChapter(int chapterIndex, int width, int height, int pad)
    {
        List<CatalogItem> list = GetCatalog()?.GetItems();
        if (list == null || chapterIndex < 0 || chapterIndex >= list.Count)
        {
            return string.Empty;
        }
        string currentSpinePath = list[chapterIndex].Location();
        string contentFolder = bookRootPath + CallerCheck.anw(1061137075) + GetPackageFolder();
        string filePath = contentFolder + currentSpinePath;
        int num = currentSpinePath.LastIndexOf('/') + 1;
        int num2 = currentSpinePath.LastIndexOf('.');
        // Also catches names with no dot at all, where LastIndexOf gives -1.
        if (num2 <= num)
        {
            return string.Empty;
        }
        string fileNameWithoutExtension = currentSpinePath.Substring(num, num2 - num);
        byte[] array;
        try
        {
            array = File.ReadAllBytes(filePath);
        }
        catch (Exception)
        {
            return string.Empty;
        }
        return epubRenderer.SendPayload(array, filePath, fileNameWithoutExtension, openBookArgs.Title, openBookArgs.Subject, openBookArgs.Keywords, width, height, 0, pad, contentFolder);
    }

    private async Task UpdateChapterStatsAsync()
    {
        try
        {
            if (CurrentBook == null)
            {
                return;
            }
            List<CatalogItem> list = GetCatalog()?.GetItems();
            int count = ((list != null) ? list.Count : 0);
            // Stops early unless the statistics helper reports that this book needs chapter
            // statistics.
            if (!ChapterStats.NeedsChapterStats(CurrentBook, count))
            {
                return;
            }
            GetPageSize(out var width, out var height, out var pad);
            // Renders every chapter on the thread pool through RenderChapter and builds the
            // statistics JSON from the results. Any failure skips saving.
            string stats = await Task.Run(() => ChapterStats.BuildChapterStatsJson(count, chapterIndex => RenderChapter(chapterIndex, width, height, pad)));
            ChapterStats.SaveChapterStats(CurrentBook, stats, bookRepository);
        }
        catch (Exception)
        {
        }
    }

    public void SaveBookmarks()
    {
        // Serializes the whole list into the book and saves it locally only.
        CurrentBook.EpubBookmarks = JsonConvert.SerializeObject(Bookmarks);
        SaveBookLocally(CurrentBook);
    }

    public async void ResetView()
    {
        int position = 0;
        double percent = 0.0;
        if (CurrentReadMode == PageDirection.Vertical)
        {
            // Vertical position and percent come from the view's current scroll. 3000 of 12000
            // gives position 2500 and percent 25.
            int scrollPosition = await readerView.ReadCurrentPageAsync();
            double contentHeight = await readerView.ReadPageRatioAsync();
            position = contentHeight > 0 ? (int)(scrollPosition * 10000 / contentHeight) : 0;
            percent = contentHeight > 0 ? scrollPosition * 100.0 / contentHeight : 0.0;
        }
        else
        {
            // Horizontal mode uses the page, for example page 2 of 8 gives position 2500 and
            // percent 25.
            position = TotalPage > 0 ? CurrentPage * 10000 / TotalPage : 0;
            percent = TotalPage > 0 ? CurrentPage * 100.0 / TotalPage : 0.0;
        }
        PackInfo bookmark = new PackInfo
        {
            PackIndex = currentChapterIndex,
            Position = position,
            PackName = GetPageText(currentChapterIndex),
            PercentH = (int)percent
        };
        bool flag = true;
        foreach (PackInfo item in Bookmarks)
        {
            // A bookmark in the same chapter with the same whole percent counts as a duplicate and
            // is not added. The list is still saved and refreshed.
            if (item.PackIndex == bookmark.PackIndex && bookmark.PercentH == item.PercentH)
            {
                flag = false;
                break;
            }
        }
        if (flag)
        {
            Bookmarks.Add(bookmark);
            Bookmarks = Bookmarks.OrderBy(a => a.PackIndex).ThenBy(a => a.Position).ToList();
        }
        SaveBookmarks();
        RefreshBookmarkList();
    }

    /// <summary>
    /// Installs a custom font file. It empties the user's CustomStyle folder and the current
    /// chapter's CustomStyle folder, copies the file into both, then selects and persists
    /// BrowserFont.
    /// </summary>
    public void GoToBookmark(string fontFilePath)
    {
        string userId = settingsStore.GetCurrentUser().UserID;
        string text = Path.Combine(AppPaths.GetAppRoot(), "CustomStyle", userId);
        string text2 = Path.Combine(text, Path.GetFileName(fontFilePath));
        try
        {
            Directory.CreateDirectory(text);
            string[] files = Directory.GetFiles(text);
            foreach (string path in files)
            {
                File.Delete(path);
            }
            File.Copy(fontFilePath, text2, overwrite: true);
            string text3 = GetCatalog().GetItems()[currentChapterIndex].Location();
            string text4 = Path.Combine(Path.GetDirectoryName(bookRootPath + CallerCheck.anw(1061137075) + GetPackageFolder() + text3), "CustomStyle");
            string text5 = Path.Combine(text4, Path.GetFileName(fontFilePath));
            // The chapter's CustomStyle folder exists only after PrepareDirectories has run for
            // this chapter. Otherwise the exception is ignored and the font setting is left
            // unchanged.
            files = Directory.GetFiles(text4);
            foreach (string path2 in files)
            {
                File.Delete(path2);
            }
            File.Copy(fontFilePath, text5, overwrite: true);
            CurrentFont = "BrowserFont";
            SaveFontFamily("BrowserFont");
        }
        catch (Exception)
        {
        }
    }

    private BookItem ToTocItem(TocNode node)
    {
        // The indent is prefixed to the title and the link is kept for navigation.
        return new BookItem(node.Indent + node.Title) { Link = node.Link };
    }

    private BookItem ToBookmarkItem(PackInfo bookmark)
    {
        // The item carries DeleteBookmark and RenameBookmark as callbacks, both looking the
        // bookmark up by this display name.
        return new BookItem(bookmark.GetDisplayName(), true, DeleteBookmark, RenameBookmark);
    }
}
