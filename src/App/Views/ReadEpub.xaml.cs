/*
 * Hosts one EPUB chapter at a time inside a WebView2 control and drives a script in the loaded
 * page by named functions, while an EpubReaderViewModel holds the book, chapter, page, scroll and
 * settings state that both sides read and write. The constructor creates the view model and starts
 * WebView2 setup, which binds the book. Each completed navigation then runs a pipeline: it loads
 * the chapter HTML, counts pages and restores the saved position. Horizontal mode counts pages by
 * dividing content width by page width, and vertical mode uses scroll height and offset, with
 * progress kept as a value out of 10000. The flags isInputReady, isModeNormalizing and
 * isDoubleModeChanging keep keyboard input and single/double page relayouts from overlapping a
 * chapter load. The page also builds the font, size, theme and share menus in one shared context
 * menu, routes link clicks, and answers bookmark and catalog list selections through its IBookView
 * and IPageListView callbacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using valtara.Business.MyBook.Model;
using valtara.Business.ReadingStats;
using valtara.UI.Epub;
using Path = System.IO.Path;

namespace App.Views
{
    /// <summary>
    /// ReadEpub.xaml 的交互逻辑
    /// </summary>
    public sealed partial class ReaderPage : Page, IBookView, IPageListView
    {
        /// <summary>
        /// Script function names passed to WebView2Extensions.CallScriptAsync with arguments. The
        /// entries written with "()", and window.innerWidth, are complete expressions evaluated as
        /// they stand through ExecuteScriptAsync, and their JSON results are parsed as numbers.
        /// </summary>
        private const string ScriptPrepareLayout = "prepareLayout";
        private const string ScriptContentWidth = "getContentWidth()";
        private const string ScriptPageWidth = "getPageWidth()";
        private const string ScriptScrollBy = "scrollByScreen";
        /// <summary>
        /// Direction arguments passed to scrollByScreen by the Up and Down keys, and to turnPage by
        /// the page buttons.
        /// </summary>
        private const string ScrollNext = "next";
        private const string ScrollPrevious = "prev";
        private const string ScriptScrollTop = "scrollToTop";
        private const string ScriptScrollLeft = "scrollToLeft";
        private const string ScriptLoadContent = "loadContent";
        private const string ScriptSetTransition = "setTransition";
        private const string ScriptApplySettings = "applySettings";
        private const string ScriptTurnPage = "turnPage";
        private const string ScriptScrollToAnchor = "scrollToAnchor";
        private const string ScriptScrollHeight = "getScrollHeight()";
        private const string ScriptSetDoublePage = "setDoublePage";
        private const string ScriptSaveAnchor = "saveAnchor";
        private const string ScriptSetLayoutBusy = "setLayoutBusy";
        private const string ScriptGetAnchorPage = "getAnchorPage";
        private const string ScriptViewWidth = "window.innerWidth";
        private const string ScriptViewportSize = "getViewportSize()";
        private const string ScriptScrollOffset = "getScrollOffset()";
        private const string ScriptGetFootnote = "getFootnote";
        /// <summary>
        /// Name under which a ScriptingObject wrapping this page is registered with
        /// AddHostObjectToScript, so page script can call back into the reader.
        /// </summary>
        private const string HostObjectName = "reader";

        /// <summary>
        /// JsonNull and Quote are used to unwrap the JSON-encoded string that getFootnote returns.
        /// </summary>
        private const string JsonNull = "null";
        private const string Quote = "\"";
        private const string PathSeparator = "/";
        private const string AltPathSeparator = "\\";
        private const string LocalUriPrefix = "file:///";
        private const string EncodedSpace = "%20";
        private const string DecodedSpace = " ";
        private const string AllowedUriMarker = LocalUriPrefix;
        private const string AllowedUriPrefix = "about:";
        private const string AnchorSeparator = "#";

        /// <summary>
        /// Style keys looked up with Application.Current.FindResource, which throws when a key is
        /// absent from the application resources.
        /// </summary>
        private const string MenuStyleKey = "ReaderContextMenu";
        private const string MenuItemStyleKey = "ReaderContextMenuItem";
        private const string ImportButtonStyleKey = "ReaderMenuButton";
        private const string FontMenuTitle = "Font";
        private const string FontSizeMenuTitle = "Font size";
        private const string DefaultCustomFontLabel = "Custom";
        private const string ImportFontText = "Import";
        private const string ChangeFontText = "Change";
        private const string CustomFontPrefix = "Font: ";
        private const string OriginalFontLabel = "OriginalFont";
        /// <summary>
        /// Value stored in ViewModel.CurrentFont while the imported font is selected. The font
        /// menus compare against it to decide whether the custom entry shows the check icon.
        /// </summary>
        private const string CustomFontMarker = "BrowserFont";
        private const string ImportFontDialogTitle = "Import font";
        private const string ImportFontFilter = "Font files|*.ttf;*.otf";

        private const string NoticeOkText = "OK";
        private const string FirstNoticeMessage = "Notice";
        private const string SecondNoticeMessage = "Notice";
        private const string OpenBookMessage = "Open this book?";
        private const string OpenBookCaption = "Book";
        private const string OpenBookYesText = "Yes";
        private const string OpenBookNoText = "No";
        /// <summary>
        /// Resolved once at type initialisation through CallerCheck.GetString. AlterFileType goes
        /// to the repository file check and to error reports, and BookPageMode goes to
        /// DownloadPage.StartDownload.
        /// </summary>
        private static readonly string AlterFileType = CallerCheck.GetString(1061116614);
        private static readonly string BookPageMode = CallerCheck.GetString(1061145003);

        /// <summary>
        /// The headers are compared with the clicked item's header in OnShareItemClick. The URL
        /// parts are concatenated around the book ID, and also around the book name for sharing.
        /// </summary>
        private static readonly string ReportMenuHeader = CallerCheck.GetString(1061143669);
        private static readonly string ReportUrl = CallerCheck.GetString(1061101306);
        private static readonly string ReportUrlSuffix = CallerCheck.GetString(1061093814);
        private static readonly string ShareMenuHeader = CallerCheck.GetString(1061143654);
        private static readonly string ShareUrl = CallerCheck.GetString(1061103180);
        private static readonly string ShareUrlMiddle = CallerCheck.GetString(1061103024);
        private static readonly string ShareUrlSuffix = CallerCheck.GetString(1061103010);

        /// <summary>
        /// Each marker is tested with a case-sensitive Contains, so it matches anywhere in a
        /// navigation URI and not only at its end. A match opens the image viewer instead of
        /// navigating.
        /// </summary>
        private static readonly string[] ImageLinkMarkers = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".svg", ".webp", ".tif" };
        /// <summary>
        /// Built-in entries of the font menu. Each name is also used as a resource key for the
        /// item's preview FontFamily.
        /// </summary>
        private static readonly string[] FontFamilyNames = { "Font1", "Font2", "Font3", "Font4", "Font5", "Font6", "Font7" };
        /// <summary>
        /// Range(-3, 9) yields the levels -3 through 5, giving nine size labels. onFontItemClicked
        /// turns a chosen label back into its level with ParseStatusCode.
        /// </summary>
        private static readonly string[] FontSizeNames = Enumerable.Range(-3, 9).Select(DocumentHelper.GetStatusName).ToArray();

        /// <summary>
        /// One context menu is shared by the font, size, theme and share menus. The font and size
        /// builders clear and refill it, and UC repaints its background after theme changes.
        /// </summary>
        private ContextMenu menu_tool = new ContextMenu();
        /// <summary>
        /// Each string is both the title of a NamedItemList and the key by which ShowMessage,
        /// ShowError and BindList tell the bookmark list (sidebar) from the catalog list (go).
        /// </summary>
        private string Str_menu_return_sidebar = "回到前部选单";
        private string Str_menu_return_go = "回到前部";
        /// <summary>
        /// Captured when full screen is entered and written back when it is left.
        /// </summary>
        WindowState WINDOW_STATE;
        WindowStyle WINDOW_STYLE;
        ResizeMode RESIZE_MODE;
        Window _window;
        /// <summary>
        /// Static, so it is shared by every ReaderPage. Each new page overwrites it in
        /// init(options).
        /// </summary>
        public static ViewerOptions CurrentBook;
        public EpubReaderViewModel ViewModel;
        public NamedItemList ChapterSource;
        public NamedItemList PageSource;
        public string LastUrl;
        public int SavedPosition;
        /// <summary>
        /// When true, OnLoaded removes the previous journal entry once, so going back skips the
        /// reader page that opened this one.
        /// </summary>
        private bool _isBack;
        /// <summary>
        /// isInputReady gates keyboard handling. isModeNormalizing is true while
        /// OnNavigationCompleted sets up a chapter, and isDoubleModeChanging while
        /// RelayoutForModeChange runs.
        /// </summary>
        private bool isInputReady;
        private bool isModeNormalizing;
        private bool isDoubleModeChanging;
        /// <summary>
        /// appliedDoublePage is the mode the script was last told. GetPageStep and
        /// GetTotalPagesAsync read it instead of the view model's current state, so counts match
        /// the layout actually shown.
        /// </summary>
        private bool appliedDoublePage;
        /// <summary>
        /// Makes the progress refresh, timer stop and WebView disposal in CloseReader happen at
        /// most once, although both Release_SystemResources and the application Exit handler call
        /// it.
        /// </summary>
        private bool _isClosed = false;

        /// <summary>
        /// Debounce for slider drags. Each value change restarts the timer, and only its Tick
        /// scrolls the view. OnNavigationCompleted sets the interval to zero in horizontal mode and
        /// to 300 ms in vertical mode.
        /// </summary>
        private DispatcherTimer _mouseWheelDebounce =
                                    new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300),
                                    IsEnabled = false };
        /// <summary>
        /// Orientation seen by the last OnSizeChanged. A landscape/portrait flip that leaves the
        /// double-page state unchanged still re-sends the reader settings.
        /// </summary>
        private bool _wasWideWindow = true;

        /// <summary>
        /// init() must run first because InitWebView and UC read ViewModel. InitWebView is async
        /// void and returns at its first await, so binding the book happens later, once WebView2 is
        /// ready.
        /// </summary>
        public ReaderPage(ViewerOptions options, bool isback = false)
        {
            InitializeComponent();
            init();
            InitWebView(options);
            this.UC();
            _mouseWheelDebounce.Tick += _mouseWheelDebounce_Tick;
            _isBack = isback;
            // Closes the reader if the application exits while this page is still shown.
            // CloseReader detaches this handler again.
            Application.Current.Exit += UC;
        }

        /// <summary>
        /// Parses the view model's theme background colour string with ColorConverter and applies
        /// it to the shared context menu. An unparsable string makes the cast or the conversion
        /// throw.
        /// </summary>
        private void UC()
        {
            SolidColorBrush BG = new SolidColorBrush((Color)ColorConverter.ConvertFromString(
            ViewModel.GetThemeBackgroundColor()
            ));
            menu_tool.Background = BG;
        }
        private void UC(object sender, ExitEventArgs e)
        {
            CloseReader();
        }
        /// <summary>
        /// Runs from InitWebView only after the WebView2 core exists. It records the options in the
        /// static CurrentBook, shows the title, and binds the view model to this page as its view.
        /// </summary>
        private void init(ViewerOptions options)
        {
            CurrentBook = options;
            TitleText.Text = CurrentBook.Title;
            ViewModel.BindPage(CurrentBook, this);
        }
        private void init()
        {
            ViewModel = new EpubReaderViewModel();
            PageSource = new NamedItemList(Str_menu_return_go);
            ChapterSource = new NamedItemList(Str_menu_return_sidebar);
            this.DataContext = ViewModel;
            // Confirming the loading indicator reloads the current chapter, and hiding it closes
            // the loading popup.
            LoadingIndicator.AddConfirmed(OnReloadRequested);
            LoadingIndicator.AddHidden(OnLoadingHidden);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_isBack)
            {
                NavigationService.RemoveBackEntry();
                _isBack = false;
            }
            // Deactivating the main window closes every popup and calls LoadPageAsync(false)
            // without awaiting it.
            Application.Current.MainWindow.Deactivated += Mi_more_item_deactive;
            _window = Window.GetWindow(this);
            _window.LocationChanged += OnLocationChanged;
            _window.SizeChanged += OnSizeChanged;
            ((MainWindow2)Application.Current.MainWindow).SetTheme(TextColorScheme.LINK);
            // Window protection is switched on here. InitWebView switches it off for books that
            // allow capture, and CloseReader switches it off on exit.
            AppUtilities.SetWindowProtection(true, _window);
            PageListView.SetChoiceHandler(this);
            PageListView.SetChoiceSource(PageSource);
            ChapterListView.SetChoiceHandler(this);
            ChapterListView.SetChoiceSource(ChapterSource);
            // The key handler is attached to the window rather than the page, so arrow keys turn
            // pages wherever focus sits inside the window.
            _window.KeyDown += On_keyDown;
            // 快捷鍵支援
            _window.Focus();
            if (ViewModel.FullScreenMode)
            {
                FullScreen(true);
            }
            // Evaluates the current window size once, so the chapter buttons and double-page
            // eligibility are correct before the first resize.
            OnSizeChanged();
        }
        private void OnLocationChanged(object sender, EventArgs e)
        {
            // Moving the window closes the menus. Open horizontal-scroll and progress popups are
            // nudged so they follow their targets.
            MenuPopup.IsOpen = false;
            ReadingOptionsPopup.IsOpen = false;
            FontPopup.IsOpen = false;
            ChapterPopup.IsOpen = false;
            forceRelayout(HorizontalScrollPopup);
            forceRelayout(ProgressPopup);

            OnSizeChanged();
        }
        /// <summary>
        /// Shifting HorizontalOffset by one and back makes WPF recompute the popup's screen
        /// position. Null or closed popups are skipped.
        /// </summary>
        private static void forceRelayout(Popup p)
        {
            if (p == null || !p.IsOpen) return;
            double x = p.HorizontalOffset;
            p.HorizontalOffset = x + 1;
            p.HorizontalOffset = x;
        }
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnSizeChanged();
        }
        /// <summary>
        /// Derives chapter-button visibility and double-page eligibility from the main window's
        /// size. Example: 1200×800 is landscape and at least 900 wide, so IsDoublePageWindow is
        /// true. 850×600 is landscape but too narrow, and 800×1000 is portrait, so both give false.
        /// </summary>
        private void OnSizeChanged()
        {
            var window = (MainWindow2)Application.Current.MainWindow;
            // The chapter buttons show only in horizontal mode with a landscape window, and are
            // hidden in vertical mode or in portrait.
            if (ViewModel.CurrentReadMode == PageDirection.Vertical)
            {
                ViewModel.IsHideChangeChapterButton = true;
            }
            else if (window.ActualWidth > window.ActualHeight)
            {
                ViewModel.IsHideChangeChapterButton = false;
            }
            else
            {
                ViewModel.IsHideChangeChapterButton = true;
            }

            bool newWindow = window.ActualWidth > window.ActualHeight;
            // The active state is read before IsDoublePageWindow changes, so the comparison below
            // detects whether this resize switched double-page mode on or off.
            bool oldActive = ViewModel.IsDoublePageActive;

            ViewModel.IsDoublePageWindow = newWindow && window.ActualWidth >= 900;

            // A real switch relays out while keeping the reading position. Otherwise only the
            // margins are refreshed, and an orientation flip re-sends the settings.
            if (ViewModel.IsDoublePageActive != oldActive) {
                RelayoutForModeChange();
            } else {
                ApplyDocWidthForMode();
                if (newWindow != _wasWideWindow) UpdateDoublePageStateAsync();
            }
            _wasWideWindow = newWindow;
        }

        private void Down_PageModeClick(object sender,
                                     RoutedEventArgs e)
        {
            // 切換過程中忽略重複點擊
            if (isDoubleModeChanging || isModeNormalizing)
                return;

            // Toggles the stored preference. RelayoutForModeChange works from the resulting
            // IsDoublePageActive, which the view model derives.
            ViewModel.IsDoublePageMode = !ViewModel.IsDoublePageMode;
            RelayoutForModeChange();
        }

        /// <summary>
        /// Double-page mode narrows the WebView by 72 px on each side, and single mode uses no
        /// margin. Relayout applies this before measuring so the script sees the final width.
        /// </summary>
        private void ApplyDocWidthForMode()
        {
            int w = ViewModel.IsDoublePageActive ? 72 : 0;
            WebView.Margin = new Thickness(w, 0, w, 0);
        }

        /// <summary>
        /// 模式切換（單頁⇄雙頁）：維持目前的閱讀位置
        /// </summary>
        private async void RelayoutForModeChange()
        {
            // While another relayout or a chapter setup is running, or before WebView2 exists,
            // only the margins change. The running pass re-checks the state when it finishes.
            if (isModeNormalizing || isDoubleModeChanging || WebView.CoreWebView2 == null)
            {
                ApplyDocWidthForMode();
                return;
            }
            // In vertical mode, or before pages are counted, there is no page index to map, so
            // only the margins and settings are applied.
            if (ViewModel.CurrentReadMode != PageDirection.Horizontal || ViewModel.TotalPage == 0)
            {
                ApplyDocWidthForMode();
                UpdateDoublePageStateAsync();
                return;
            }

            // Blocks input and re-entry for the whole pass. The chapter index is captured so a
            // chapter change during the awaits abandons the position restore.
            isDoubleModeChanging = true;
            isInputReady = false;
            int chapterIndex = ViewModel.currentChapterIndex;
            try
            {
                try
                {
                    // Fallback ratio in case no anchor page is found. Example: page 6 of 20 gives
                    // 0.3. If the new layout has 14 pages, floor(0.3 × 14) gives page 4.
                    double ratio = (double)ViewModel.CurrentPage / (double)ViewModel.TotalPage;
                    // saveAnchor runs before the settings change so getAnchorPage can later report
                    // where that anchor landed. The layout is marked busy until the finally block
                    // clears it, even on failure.
                    await WebView2Extensions.CallScriptAsync(WebView, ScriptSaveAnchor);
                    await WebView2Extensions.CallScriptAsync(WebView, ScriptSetLayoutBusy, true);

                    bool doublePage = ViewModel.IsDoublePageActive;
                    ApplyDocWidthForMode();
                    // Updated before applySettings so GetTotalPagesAsync and GetPageStep use the
                    // new mode.
                    appliedDoublePage = doublePage;
                    await WebView2Extensions.CallScriptAsync(WebView, ScriptApplySettings, ViewModel.BuildReaderHtml());
                    await ApplyDoublePageAsync(doublePage);
                    // Waits until the page's innerWidth matches the control's new width, so the
                    // page count below comes from the settled layout.
                    await WaitForLayoutWidthAsync();

                    // This return still runs the finally block, but it skips the re-check after
                    // it.
                    if (ViewModel.currentChapterIndex != chapterIndex)
                        return;

                    int totalPages = await GetTotalPagesAsync();
                    // A negative anchor page means no anchor position is available, and the ratio
                    // fallback is used instead.
                    string anchorPage = await WebView2Extensions.CallScriptAsync(WebView, ScriptGetAnchorPage);
                    int page = AppUtilities.ParseIntOrZero(anchorPage);
                    if (page < 0)
                    {
                        page = (int)Math.Floor(ratio * totalPages);
                    }
                    // Clamps the page into 0..totalPages-1. With totalPages 0 the inner Min gives
                    // -1 and the outer Max lifts it to 0.
                    page = Math.Max(0, Math.Min(page, totalPages - 1));
                    ViewModel.TotalPage = totalPages;
                    ViewModel.CurrentPage = page;

                    // ReadScrollPositionAsync returns the page width, so the scroll offset is page
                    // × width. Example: page 4 at 780 px gives 3120.
                    double pageWidth = await ReadScrollPositionAsync();
                    await WebView2Extensions.CallScriptAsync(WebView, ScriptScrollLeft, page * pageWidth);
                    // The stored page count and step follow appliedDoublePage. Example: 14 double
                    // pages are saved as 28 with a step of 2.
                    ViewModel.SaveChapterPosition(chapterIndex, GetPageCount(totalPages), (double)page / (double)totalPages, GetPageStep());
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try
                {
                    // Clears the busy mark even when the pass failed. Input comes back only if no
                    // chapter setup started meanwhile.
                    await WebView2Extensions.CallScriptAsync(WebView, ScriptSetLayoutBusy, false);
                }
                catch (Exception)
                {
                }
                isDoubleModeChanging = false;
                isInputReady = !isModeNormalizing;
            }

            // The window or the mode may have changed while this pass was busy. If the effective
            // state differs from what was applied, another pass runs, and the passes stop once the
            // two agree.
            if (!isModeNormalizing && ViewModel.IsDoublePageActive != appliedDoublePage)
            {
                RelayoutForModeChange();
            }
        }

        /// <summary>
        /// Polls window.innerWidth up to 40 times, 50 ms apart (about two seconds), until it is
        /// within 1 px of the control's ActualWidth. After that it returns silently. UpdateLayout
        /// first makes ActualWidth reflect the new margins.
        /// </summary>
        private async Task WaitForLayoutWidthAsync()
        {
            WebView.UpdateLayout();
            double width = WebView.ActualWidth;
            for (int i = 0; i < 40; i++)
            {
                string result = await WebView.CoreWebView2.ExecuteScriptAsync(ScriptViewWidth);
                if (Math.Abs(AppUtilities.ParseDoubleOrZero(result) - width) <= 1)
                    return;
                await Task.Delay(50);
            }
        }

        private async Task ApplyDoublePageAsync(bool doublePage)
        {
            // Sends the chapter file path along with the flag to the setDoublePage script call.
            await WebView2Extensions.CallScriptAsync(WebView, ScriptSetDoublePage, doublePage, ViewModel.CurrentFilePath);
        }

        /// <summary>
        /// Returns 2 when the script was last given double-page layout and 1 otherwise. The result
        /// does not depend on the view model's current state.
        /// </summary>
        private int GetPageStep()
        {
            if (!appliedDoublePage)
                return 1;
            return 2;
        }

        /// <summary>
        /// Scales the page count by the step, with a floor of one. Example: 10 pages in double mode
        /// give 20, and 0 pages in single mode give 1.
        /// </summary>
        private int GetPageCount(int pages)
        {
            return Math.Max(1, pages) * GetPageStep();
        }

        /// <summary>
        /// Detaches the window handlers that OnLoaded attached, then tears the reader down.
        /// </summary>
        private void Release_SystemResources(object sender, RoutedEventArgs e)
        {
            Application.Current.Exit -= UC;
            _window.LocationChanged -= OnLocationChanged;
            _window.SizeChanged -= OnSizeChanged;
            _window.KeyDown -= On_keyDown;
            CloseReader();
        }

        public bool IsClosing
        {
            get { return _isClosed; }
        }

        /// <summary>
        /// The Exit and Deactivated detach, the protection reset and the popup close run on every
        /// call. The progress refresh, timer stop and WebView disposal run only the first time.
        /// </summary>
        public void CloseReader()
        {
            Application.Current.Exit -= UC;
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Deactivated -= Mi_more_item_deactive;
            }
            AppUtilities.SetWindowProtection(false, _window);
            LoadingPopup.IsOpen = false;
            if (_isClosed == false)
            {
                _isClosed = true;
                ViewModel.RefreshProgress();
                ReadingTimer.Instance.StopTimer(ReadingTimer.CONTROLLER_EPUB);
                WebView.Dispose();
            }
        }

        private void Mi_more_item_deactive(object sender, EventArgs e)
        {
            ClearAllOpenedPopup();
            // Not awaited, so the deactivation handler returns at once.
            ViewModel.LoadPageAsync(false);
        }
        private void ClearAllOpenedPopup()
        {
            // Also clears the menu-bar flag, so ShowMenuBar will reopen the menu on its next call.
            ViewModel.isShowMenuBar = false;
            MenuPopup.IsOpen = false;
            ReadingOptionsPopup.IsOpen = false;
            FontPopup.IsOpen = false;
            ChapterPopup.IsOpen = false;
            LoadingPopup.IsOpen = false;
        }
        /// <summary>
        /// The menu popup opens only while the menu bar is not flagged as shown, and the options
        /// popup always closes.
        /// </summary>
        public void ShowMenuBar()
        {
            if (ViewModel.isShowMenuBar == false)
                MenuPopup.IsOpen = true;
            ReadingOptionsPopup.IsOpen = false;
        }
        public void ShowReadingOptions()
        {
            MenuPopup.IsOpen = false;
            ReadingOptionsPopup.IsOpen = true;
            // Places the options popup 85 px down when the menu bar is shown and 25 px otherwise.
            ReadingOptionsPopup.VerticalOffset = (ViewModel.isShowMenuBar == true) ? 85 : 25;
        }

        /// <summary>
        /// Creates the WebView2 environment with its user data folder at AppPaths.AppDataRoot.
        /// Handlers and the host object are registered before init(options) binds the book, so the
        /// first navigation reaches them.
        /// </summary>
        private async void InitWebView(ViewerOptions options)
        {
            string dataFolder = AppPaths.AppDataRoot;
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, dataFolder, null);
            await WebView.EnsureCoreWebView2Async(environment);
            WebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
            WebView.NavigationCompleted += OnNavigationCompleted;
            WebView.CoreWebView2.NavigationStarting += OnNavigationStarting;
            WebView.CoreWebView2.AddHostObjectToScript(HostObjectName, new ScriptingObject(this));
            // Kept hidden until OnNavigationCompleted has placed the content, so the user does not
            // see an unpositioned page.
            WebView.Visibility = Visibility.Hidden;
            init(options);
            // Books that allow capture switch window protection off again.
            if (ViewModel.CurrentBook.checkAllowCapture())
            {
                AppUtilities.SetWindowProtection(false, _window);
            }
        }

        /// <summary>
        /// Load pipeline for each finished navigation. It measures the page, fixes image
        /// references, sends content and settings to the script, counts pages, restores the saved
        /// position, shows the view, applies a pending anchor and saves the chapter position. A
        /// failed navigation only re-enables input.
        /// </summary>
        private async void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (!e.IsSuccess)
            {
                isInputReady = true;
                isModeNormalizing = false;
                return;
            }

            // Input stays off and relayouts are held back until the pipeline finishes.
            isInputReady = false;
            isModeNormalizing = true;
            // Refreshes the double-page eligibility first, so appliedDoublePage below captures the
            // state for the current window.
            OnSizeChanged();

            double pageWidth = await ReadScrollPositionAsync();
            double scrollTop = await ReadScrollTopAsync();
            // Image references are resolved with the measured page width and viewport size before
            // the HTML reaches loadContent.
            ViewModel.CurrentHtml = DocumentHelper.ResolveImageReferences(ViewModel.CurrentHtml, ViewModel.CurrentFilePath, pageWidth, scrollTop);
            ReadingOptionsPopup.IsOpen = false;
            MenuPopup.IsOpen = false;
            appliedDoublePage = ViewModel.IsDoublePageActive;

            try
            {
                // Errors from the script calls are shown in a message box, and the pipeline
                // continues.
                await WebView2Extensions.CallScriptAsync(WebView, ScriptLoadContent, ViewModel.CurrentHtml, ViewModel.BuildReaderHtml());
                await ApplyDoublePageAsync(appliedDoublePage);
                await WebView2Extensions.CallScriptAsync(WebView, ScriptSetTransition, ViewModel.EnableReaderTransition);
                ViewModel.TotalPage = await GetTotalPagesAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            if (ViewModel.CurrentReadMode == PageDirection.Horizontal)
            {
                // In horizontal mode the slider moves to its page on the next timer tick. In
                // vertical mode the scroll waits for 300 ms without further changes.
                _mouseWheelDebounce.Interval = TimeSpan.Zero;
            }
            else
            {
                _mouseWheelDebounce.Interval = TimeSpan.FromMilliseconds(300);
            }
            // Counted again outside the try block, so TotalPage is refreshed even when the block
            // above threw partway.
            ViewModel.TotalPage = await GetTotalPagesAsync();

            // ReverseStep means the chapter is entered backwards. Horizontal mode scrolls left by
            // the full content width, which lands on the last page, and vertical mode scrolls to
            // the full scroll height. Both calls run without awaiting.
            if (ViewModel.SavedProgress == ViewModel.ReverseStep)
            {
                if (ViewModel.CurrentReadMode == PageDirection.Horizontal)
                {
                    double contentWidth = await ReadContentSizeAsync();
                    _ = WebView2Extensions.CallScriptAsync(WebView, ScriptScrollLeft, contentWidth);
                }
                else
                {
                    double scrollHeight = await ReadPageRatioAsync();
                    _ = WebView2Extensions.CallScriptAsync(WebView, ScriptScrollTop, scrollHeight);
                }
            }
            else if (ViewModel.SavedProgress == ViewModel.StepSize || ViewModel.SavedProgress == ViewModel.UnsetPageIndex)
            {
                ViewModel.CurrentPage = 0;
                await ReadPageRatioAsync();
                if (ViewModel.CurrentReadMode == PageDirection.Vertical)
                {
                    ScrollToProgress(0);
                }
            }
            else
            {
                ScrollToProgress((double)ViewModel.SavedProgress);
            }

            WebView.Visibility = Visibility.Visible;
            // CustomFontName carries the fragment that HandleLinkAsync stored before loading
            // another chapter. It is cleared before scrolling so it is applied only once.
            if (!string.IsNullOrEmpty(ViewModel.CustomFontName))
            {
                string anchor = ViewModel.CustomFontName;
                ViewModel.CustomFontName = string.Empty;
                await ScrollToAnchorAsync(anchor);
            }

            try
            {
                int step = 1;
                int pageCount;
                double progress;
                // Horizontal progress is page/total. Vertical mode counts screens as
                // round(scrollHeight / viewport), for example 5000/800 → 6, and progress as
                // offset/scrollHeight, for example 1250/5000 → 0.25.
                if (ViewModel.CurrentReadMode == PageDirection.Horizontal)
                {
                    int totalPages = ViewModel.TotalPage;
                    pageCount = GetPageCount(totalPages);
                    step = GetPageStep();
                    progress = totalPages > 0 ? (double)ViewModel.CurrentPage / (double)totalPages : 0;
                }
                else
                {
                    double scrollHeight = await ReadPageRatioAsync();
                    double viewport = await ReadScrollTopAsync();
                    int offset = await ReadCurrentPageAsync();
                    pageCount = scrollHeight > 0 && viewport > 0 ? Math.Max(1, (int)Math.Round(scrollHeight / viewport)) : 1;
                    progress = scrollHeight > 0 ? offset / scrollHeight : 0;
                }
                ViewModel.SaveChapterPosition(ViewModel.currentChapterIndex, pageCount, progress, step);
            }
            catch (Exception)
            {
            }

            // Normalizing ends here. If the window changed while the pipeline ran, the held-back
            // relayout runs now.
            isModeNormalizing = false;
            if (ViewModel.IsDoublePageActive != appliedDoublePage)
            {
                RelayoutForModeChange();
            }
            if (ViewModel.IsWindowsBelow8)
            {
                // On systems the view model flags as IsWindowsBelow8, waits half a second before
                // focusing the WebView.
                await Task.Delay(500);
                WebView.Focus();
            }
            isInputReady = true;
        }

        /// <summary>
        /// Progress is in units of 10000. Horizontal mode rounds to a page, for example 5000 × 31 /
        /// 10000 = 15.5, which Math.Round takes to 16, and scrolls by page × page width. Vertical
        /// mode scrolls to scrollHeight × progress / 10000.
        /// </summary>
        private async void ScrollToProgress(double progress)
        {
            if (ViewModel.CurrentReadMode == PageDirection.Horizontal)
            {
                double page = Math.Round(progress * ViewModel.TotalPage / 10000d);
                ViewModel.CurrentPage = (int)page;
                double pageWidth = await ReadScrollPositionAsync();
                await WebView2Extensions.CallScriptAsync(WebView, ScriptScrollLeft, page * pageWidth);
            }
            else
            {
                double top = await ReadPageRatioAsync() * progress / 10000d;
                await WebView2Extensions.CallScriptAsync(WebView, ScriptScrollTop, top);
            }
        }

        private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // The image viewer opens in place of the navigation, and the menus close first.
            if (ImageLinkMarkers.Any(marker => e.Uri.Contains(marker)))
            {
                e.Cancel = true;
                ClearAllOpenedPopup();
                // The page resolves the image against the chapter, so the URI is already the
                // image file's absolute address.
                ImageViewerWindow viewer = new ImageViewerWindow(new Uri(e.Uri).LocalPath);
                viewer.Show();
                return;
            }
            // Only URIs starting with the allowed marker or with about: may load in the reader.
            // All others are cancelled.
            if (!e.Uri.StartsWith(AllowedUriMarker) && !e.Uri.StartsWith(AllowedUriPrefix))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Ignored until isInputReady is set. Left, Right and Space act only in horizontal mode,
        /// and Up and Down only in vertical mode. Escape leaves full screen only when it is on.
        /// </summary>
        private async void On_keyDown(object sender, KeyEventArgs e)
        {
            if (!isInputReady)
                return;

            if (e.Key == Key.Escape)
            {
                if (ViewModel.FullScreenMode)
                    FullScreen_click(null, new RoutedEventArgs());
                return;
            }

            if (e.Key == Key.Right)
            {
                if (ViewModel.CurrentReadMode != PageDirection.Horizontal) return;
                Next_page_click(null, null);
            }
            else if (e.Key == Key.Left)
            {
                if (ViewModel.CurrentReadMode != PageDirection.Horizontal) return;
                Previous_page_click(null, null);
            }
            else if (e.Key == Key.Down)
            {
                if (ViewModel.CurrentReadMode != PageDirection.Vertical) return;
                await WebView2Extensions.CallScriptAsync(WebView, ScriptScrollBy, ScrollNext);
            }
            else if (e.Key == Key.Up)
            {
                if (ViewModel.CurrentReadMode != PageDirection.Vertical) return;
                await WebView2Extensions.CallScriptAsync(WebView, ScriptScrollBy, ScrollPrevious);
            }
            else if (e.Key == Key.Space)
            {
                if (ViewModel.CurrentReadMode == PageDirection.Horizontal)
                    Next_page_click(null, null);
            }
        }

        /// <summary>
        /// Runs synchronously despite its name. It records the applied mode and starts
        /// applySettings without awaiting, so the catch sees only exceptions thrown while starting
        /// the call.
        /// </summary>
        public void UpdateDoublePageStateAsync()
        {
            try
            {
                appliedDoublePage = ViewModel.IsDoublePageActive;
                _ = WebView2Extensions.CallScriptAsync(WebView, ScriptApplySettings, ViewModel.BuildReaderHtml());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Asks the script to prepare the layout for appliedDoublePage, then divides content width
        /// by page width plus the view model's PageNumber. Example: 7900 / (780 + 20) = 9.875 gives
        /// 9 in single mode and 10 in double mode. Only double mode has a minimum of one.
        /// </summary>
        public async Task<int> GetTotalPagesAsync()
        {
            bool doublePage = appliedDoublePage;
            await WebView2Extensions.CallScriptAsync(WebView, ScriptPrepareLayout, doublePage);
            string contentWidth = await WebView.CoreWebView2.ExecuteScriptAsync(ScriptContentWidth);
            string pageWidth = await WebView.CoreWebView2.ExecuteScriptAsync(ScriptPageWidth);
            double pages = AppUtilities.ParseDoubleOrZero(contentWidth) / (AppUtilities.ParseDoubleOrZero(pageWidth) + ViewModel.PageNumber);
            if (doublePage)
            {
                return Math.Max(1, (int)Math.Round(pages));
            }
            return (int)pages;
        }

        /// <summary>
        /// Keeps the relative position after a reflow. Example: page 3 of 12 is 2500 in integer
        /// units, and with 16 new pages round(2500 × 16 / 10000) = 4. It is skipped during a
        /// relayout, in vertical mode, or when no pages are counted.
        /// </summary>
        public async void UpdateSliderAsync()
        {
            if (isDoubleModeChanging)
                return;
            if (ViewModel.CurrentReadMode != PageDirection.Horizontal || ViewModel.TotalPage == 0)
                return;

            // The integer multiply happens before the divide, which keeps two decimal places of
            // percentage. ViewModel.CurrentPage itself is not updated here.
            int percent = ViewModel.CurrentPage * 10000 / ViewModel.TotalPage;
            int totalPages = await GetTotalPagesAsync();
            double page = Math.Round(percent * totalPages / 10000d);
            double pageWidth = await ReadScrollPositionAsync();
            ViewModel.TotalPage = totalPages;
            await WebView2Extensions.CallScriptAsync(WebView, ScriptScrollLeft, page * pageWidth);
        }

        private async void Next_page_click(object sender, RoutedEventArgs e)
        {
            if (isDoubleModeChanging)
                return;
            try
            {
                // On the last page, for example page 9 of 10, the view model receives ForwardStep
                // through SetPageVisible instead of a page turn. Exceptions are ignored.
                if (ViewModel.CurrentPage + 1 >= ViewModel.TotalPage)
                {
                    if (WebView.CoreWebView2 != null)
                    {
                        ViewModel.SetPageVisible(EpubReaderViewModel.ForwardStep, false);
                    }
                }
                else
                {
                    await WebView2Extensions.CallScriptAsync(WebView, ScriptTurnPage, ScrollNext, null);
                }
            }
            catch
            {
            }
        }

        private async void Previous_page_click(object sender, RoutedEventArgs e)
        {
            if (isDoubleModeChanging)
                return;
            try
            {
                // On the first page the view model receives BackwardStep, otherwise the script
                // turns back one page.
                if (ViewModel.CurrentPage <= 0)
                {
                    if (WebView.CoreWebView2 != null)
                    {
                        ViewModel.SetPageVisible(EpubReaderViewModel.BackwardStep, true);
                    }
                }
                else
                {
                    await WebView2Extensions.CallScriptAsync(WebView, ScriptTurnPage, ScrollPrevious, null);
                }
            }
            catch
            {
            }
        }

        private void On_page_list_click(object sender, RoutedEventArgs e)
        {
            // FontPopup is the popup that ShowMessage and BindList close for the catalog list key.
            FontPopup.IsOpen = !FontPopup.IsOpen;
        }

        /// <summary>
        /// Rebuilds the shared menu with a disabled title and separator, the built-in fonts, a
        /// custom entry with an import or change button, and, when the book has its own font, a
        /// toggle entry. Items stay open on click so icons and toggles update in place.
        /// </summary>
        private void FontFamilyClick(object sender, RoutedEventArgs e)
        {
            Style menuStyle = (Style)Application.Current.FindResource(MenuStyleKey);
            menu_tool.Style = menuStyle;
            menu_tool.Items.Clear();
            Style itemStyle = (Style)Application.Current.FindResource(MenuItemStyleKey);

            MenuItem title = new MenuItem();
            title.Header = StringExtensions.Translate(FontMenuTitle);
            title.IsEnabled = false;
            Separator separator = new Separator();
            menu_tool.Items.Add(title);
            menu_tool.Items.Add(separator);

            // The custom entry is labelled with the latest imported font file's name without its
            // extension. When there is none it reads Custom, and its button says Import instead of
            // Change.
            string customFont = Path.GetFileNameWithoutExtension(DocumentHelper.GetLatestCollectionFile());
            string customLabel = string.IsNullOrEmpty(customFont) ? DefaultCustomFontLabel : customFont;
            string importText = string.IsNullOrEmpty(customFont)
                ? StringExtensions.Translate(ImportFontText)
                : StringExtensions.Translate(ChangeFontText);

            List<string> fonts = new List<string>(FontFamilyNames);
            fonts.Add(CustomFontPrefix + customLabel);
            if (ViewModel.HasOriginalFont)
            {
                fonts.Add(OriginalFontLabel);
            }

            for (int i = 0; i < fonts.Count; i++)
            {
                string font = fonts[i];
                MenuItem item = new MenuItem();
                item.Click += OnFontItemClick;
                item.Style = itemStyle;
                item.FontSize = 16;
                item.Tag = font;
                // The custom entry is found by the label substring, so this relies on the label
                // not appearing inside a built-in name.
                bool isCustom = font.Contains(customLabel);
                bool isOriginal = font == OriginalFontLabel;
                if (isCustom)
                {
                    DockPanel panel = new DockPanel();
                    Style buttonStyle = (Style)Application.Current.FindResource(ImportButtonStyleKey);
                    Button importButton = new Button
                    {
                        Content = importText,
                        Margin = new Thickness(15, 0, 0, 0),
                        Padding = new Thickness(12, 2, 12, 2),
                        Style = buttonStyle,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Width = 65
                    };
                    importButton.Click += OnImportFontClick;
                    TextBlock text = new TextBlock { Text = font, VerticalAlignment = VerticalAlignment.Center };
                    DockPanel.SetDock(importButton, Dock.Right);
                    panel.Children.Add(importButton);
                    panel.Children.Add(text);
                    item.Header = panel;
                }
                else if (isOriginal)
                {
                    DockPanel panel = new DockPanel();
                    // The panel name lets OnFontItemClick recognise the toggle row and ignore
                    // clicks on it.
                    panel.Name = OriginalFontLabel;
                    bool isOn = ViewModel.EnableOriginalFont;
                    ToggleSwitch toggle = new ToggleSwitch
                    {
                        Margin = new Thickness(15, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Right
                    };
                    toggle.SetOn(isOn);
                    toggle.AddToggled(OnOriginalFontToggled);
                    TextBlock text = new TextBlock { Text = font, VerticalAlignment = VerticalAlignment.Center };
                    DockPanel.SetDock(toggle, Dock.Right);
                    panel.Children.Add(toggle);
                    panel.Children.Add(text);
                    item.Header = panel;
                }
                else
                {
                    item.Header = font;
                }
                item.StaysOpenOnClick = true;
                try
                {
                    // Strips the "Font: " prefix so the custom entry looks up its label as a
                    // resource key. A missing key throws, is caught, and the item keeps its
                    // default family.
                    string fontKey = font.Replace(CustomFontPrefix, string.Empty);
                    item.FontFamily = Application.Current.FindResource(fontKey) as FontFamily;
                }
                catch
                {
                }
                // The custom entry gets the check icon only while the imported font is selected.
                // The other entries get it through a header comparison with the current font.
                if (isCustom)
                {
                    if (!string.IsNullOrEmpty(customLabel) && ViewModel.CurrentFont == CustomFontMarker)
                    {
                        AppUtilities.ApplyDefaultIcon(item);
                    }
                }
                else
                {
                    AppUtilities.ApplyIconForHeader(item, CustomFontPrefix + ViewModel.CurrentFont);
                }
                menu_tool.Items.Add(item);
            }
            UpdateFontMenuState();
            menu_tool.PlacementTarget = sender as Button;
            menu_tool.IsOpen = true;
        }

        /// <summary>
        /// While the book's own font is active, every tagged entry except the toggle is dimmed,
        /// made unclickable and cleared of icons. Otherwise the check icon follows CurrentFont. The
        /// title and separator have no string Tag and are skipped.
        /// </summary>
        private void UpdateFontMenuState()
        {
            bool originalActive = ViewModel.isOriginalFontActive;
            string customFont = Path.GetFileNameWithoutExtension(DocumentHelper.GetLatestCollectionFile());
            string customLabel = string.IsNullOrEmpty(customFont) ? DefaultCustomFontLabel : customFont;
            foreach (object entry in menu_tool.Items)
            {
                MenuItem item = entry as MenuItem;
                string tag = item?.Tag as string;
                if (tag != null && tag != OriginalFontLabel)
                {
                    SetFontItemDisabled(item, originalActive);
                    if (originalActive)
                    {
                        item.Icon = null;
                    }
                    else if (tag.Contains(customLabel))
                    {
                        if (!string.IsNullOrEmpty(customFont) && ViewModel.CurrentFont == CustomFontMarker)
                        {
                            AppUtilities.ApplyDefaultIcon(item);
                        }
                        else
                        {
                            item.Icon = null;
                        }
                    }
                    else
                    {
                        AppUtilities.ApplyIconForHeader(item, CustomFontPrefix + ViewModel.CurrentFont);
                    }
                }
            }
        }

        /// <summary>
        /// Dims the item to 40% opacity and stops hit testing. Buttons inside a DockPanel header
        /// are disabled too.
        /// </summary>
        private void SetFontItemDisabled(MenuItem item, bool disabled)
        {
            item.Opacity = disabled ? 0.4 : 1;
            item.IsHitTestVisible = !disabled;
            DockPanel panel = item.Header as DockPanel;
            if (panel == null)
                return;
            foreach (object child in panel.Children)
            {
                Button button = child as Button;
                if (button != null)
                {
                    button.IsEnabled = !disabled;
                }
            }
        }

        /// <summary>
        /// Turning the book's own font on or off reflows the text, so the menu state is refreshed
        /// and the position restored.
        /// </summary>
        private void OnOriginalFontToggled(object sender, EventArgs e)
        {
            ToggleSwitch toggle = (ToggleSwitch)sender;
            ViewModel.SetOriginalFontEnabled(toggle.IsOn());
            UpdateFontMenuState();
            RestorePosition();
        }

        /// <summary>
        /// Plain entries use their string header as the font name. The DockPanel cast throws for
        /// those headers and the catch leaves isCustom false. For panels, the toggle row does
        /// nothing, an absent imported font opens the import dialog, and otherwise the custom
        /// marker is selected.
        /// </summary>
        private void OnFontItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            if (ViewModel.isOriginalFontActive && item.Tag as string != OriginalFontLabel)
                return;

            string font = item.Header.ToString();
            bool isCustom = false;
            try
            {
                DockPanel panel = (DockPanel)item.Header;
                if (panel != null)
                {
                    string customFont = Path.GetFileNameWithoutExtension(DocumentHelper.GetLatestCollectionFile());
                    if (panel.Name == OriginalFontLabel)
                        return;
                    if (string.IsNullOrEmpty(customFont))
                    {
                        ImportFont();
                        return;
                    }
                    isCustom = true;
                    font = CustomFontMarker;
                }
            }
            catch
            {
            }

            // Built-in names pass through unchanged. The name is saved, every check icon in the
            // parent menu is cleared, and the clicked entry is marked.
            string fontName = font.Replace(CustomFontPrefix, string.Empty);
            ViewModel.CurrentFont = fontName;
            ViewModel.SaveFontFamily(fontName);
            ContextMenu menu = FindParentContextMenu(item);
            if (menu != null)
            {
                foreach (object entry in menu.Items)
                {
                    MenuItem other = entry as MenuItem;
                    if (other != null)
                    {
                        other.Icon = null;
                    }
                }
            }
            if (isCustom)
            {
                AppUtilities.ApplyDefaultIcon(item);
            }
            else
            {
                AppUtilities.ApplyIconForHeader(item, string.Concat(CustomFontPrefix, ViewModel.CurrentFont));
            }
            RestorePosition();
        }

        /// <summary>
        /// The 500 ms delay gives the script time to reflow after the settings are re-sent.
        /// Horizontal mode then remaps the page by percentage. Vertical mode keeps the same
        /// fraction: offset 1200 of height 4000 with a new height of 5000 gives 1500.
        /// </summary>
        private async void RestorePosition()
        {
            if (ViewModel.CurrentReadMode == PageDirection.Horizontal)
            {
                UpdateDoublePageStateAsync();
                await Task.Delay(500);
                UpdateSliderAsync();
            }
            else
            {
                int offset = ViewModel.ScrollOffset;
                double height = ViewModel.ScrollHeight;
                UpdateDoublePageStateAsync();
                await Task.Delay(500);
                double newHeight = await ReadPageRatioAsync();
                int top = (int)(offset * newHeight / height);
                await WebView2Extensions.CallScriptAsync(WebView, ScriptScrollTop, top);
            }
        }

        private void OnImportFontClick(object sender, RoutedEventArgs e)
        {
            // Imports are blocked while the book's own font is active, matching the dimmed menu
            // state.
            if (ViewModel.isOriginalFontActive)
                return;
            ImportFont();
        }

        /// <summary>
        /// Opens a single-file dialog filtered to .ttf and .otf. The menu bar toggles whatever the
        /// result. A chosen path is passed to GoToBookmark, and the reading position is then
        /// restored.
        /// </summary>
        private void ImportFont()
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = ImportFontDialogTitle,
                Filter = ImportFontFilter,
                Multiselect = false
            };
            bool? result = dialog.ShowDialog();
            ToggleMenuBar();
            if (result == true)
            {
                string fileName = dialog.FileName;
                ViewModel.GoToBookmark(fileName);
                RestorePosition();
            }
        }

        /// <summary>
        /// Walks up the visual parents from the element and returns the first ContextMenu, or null
        /// at the root.
        /// </summary>
        private ContextMenu FindParentContextMenu(DependencyObject element)
        {
            for (; element != null; element = VisualTreeHelper.GetParent(element))
            {
                ContextMenu menu = element as ContextMenu;
                if (menu != null)
                    return menu;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the shared menu with the nine size labels. Each item gets its check icon by
        /// comparing its header with the current FontSize label. These items close the menu on
        /// click.
        /// </summary>
        private void FontClick(object sender, RoutedEventArgs e)
        {
            Style menuStyle = (Style)Application.Current.FindResource(MenuStyleKey);
            menu_tool.Style = menuStyle;
            menu_tool.Items.Clear();
            Style itemStyle = (Style)Application.Current.FindResource(MenuItemStyleKey);

            MenuItem title = new MenuItem();
            title.Header = StringExtensions.Translate(FontSizeMenuTitle);
            title.IsEnabled = false;
            Separator separator = new Separator();
            menu_tool.Items.Add(title);
            menu_tool.Items.Add(separator);

            List<string> sizes = new List<string>(FontSizeNames);
            foreach (string size in sizes)
            {
                MenuItem item = new MenuItem();
                item.Header = size;
                item.Click += onFontItemClicked;
                item.Style = itemStyle;
                AppUtilities.ApplyIconForHeader(item, ViewModel.FontSize);
                menu_tool.Items.Add(item);
            }
            menu_tool.PlacementTarget = sender as Button;
            menu_tool.IsOpen = true;
        }

        private void onFontItemClicked(object sender, RoutedEventArgs e)
        {
            // The label is stored as is for the check icon, and its parsed level is sent to
            // SetFontSize.
            var s = ((MenuItem)sender).Header.ToString();
            ViewModel.FontSize = s;
            ViewModel.SetFontSize(DocumentHelper.ParseStatusCode(s));
            RestorePosition();
        }

        private void onThemeClick(object sender, RoutedEventArgs e)
        {
            ThemeMenuBuilder.BuildThemeMenu(menu_tool, sender as Button, ViewModel.CurrentTheme, onThemeItemClick);
        }
        private void onThemeItemClick(object sender, RoutedEventArgs routedEvent)
        {
            // The header is localised. It is parsed into a theme for display and saved in its
            // untranslated form through TranslateBack, then the settings are re-sent and the menu
            // background repainted.
            string selectedHeader = ((MenuItem)sender).Header.ToString();

            ViewModel.CurrentTheme = ThemeHelper.ParseThemeLocalized(((MenuItem)sender).Header.ToString());

            ViewModel.SaveTheme(StringExtensions.TranslateBack(selectedHeader));
            UpdateDoublePageStateAsync();
            this.UC();
        }

        private async void ReadMode_click(object sender, RoutedEventArgs e)
        {
            // Awaits LoadPageAsync(false) before flipping the mode. It then passes the mode's
            // numeric value to GoToPage and reloads the current chapter at the book's CurrentPage.
            await ViewModel.LoadPageAsync(false);
            PageDirection mode = ViewModel.CurrentReadMode == PageDirection.Vertical
                ? PageDirection.Horizontal
                : PageDirection.Vertical;
            ViewModel.CurrentReadMode = mode;
            ViewModel.GoToPage((int)mode);
            UpdateProgress(ViewModel.currentChapterIndex, ViewModel.CurrentBook.CurrentPage);
        }

        private void FullScreen_click(object sender, RoutedEventArgs e)
        {
            // Leaves full screen only when the window is maximized and the flag is on. Any other
            // combination enters it.
            if (_window.WindowState == WindowState.Maximized && ViewModel.FullScreenMode == true)
            {
                ViewModel.FullScreenMode = false;
                FullScreen(false);
            }
            else
            {
                ViewModel.FullScreenMode = true;
                FullScreen(true);
            }
        }

        /// <summary>
        /// Entering hides the button panel, shows the overlay, and raises MaxHeight to the virtual
        /// screen height so a borderless maximized window can cover the taskbar. State, style and
        /// resize mode are saved after the MaxHeight change and before they are altered.
        /// </summary>
        private void FullScreen(bool isFullscreen)
        {
            if (isFullscreen)
            {
                MainWindow2 main = (MainWindow2)Application.Current.MainWindow;
                main.buttonPanel.Visibility = Visibility.Hidden;
                main.SetOverlayVisible(true);
                double maxHeight = _window.MaxHeight;
                _window.MaxHeight = SystemParameters.VirtualScreenHeight;
                WINDOW_STATE = _window.WindowState;
                WINDOW_STYLE = _window.WindowStyle;
                RESIZE_MODE = _window.ResizeMode;
                // A maximized window does not pick up the new MaxHeight, so it drops to Normal
                // first unless MaxHeight already matched.
                if (maxHeight != SystemParameters.VirtualScreenHeight)
                {
                    _window.WindowState = WindowState.Normal;
                }
                _window.WindowStyle = WindowStyle.None;
                _window.ResizeMode = ResizeMode.NoResize;
                _window.WindowState = WindowState.Maximized;
                main.ResetChromeMargin();
            }
            else
            {
                MainWindow2 main = (MainWindow2)Application.Current.MainWindow;
                main.buttonPanel.Visibility = Visibility.Visible;
                main.SetOverlayVisible(false);
                _window.MaxHeight = double.PositiveInfinity;
                // Passing through Normal makes the restored state take effect even when the saved
                // state is Maximized.
                _window.WindowState = WindowState.Normal;
                _window.WindowState = WINDOW_STATE;
                _window.WindowStyle = WINDOW_STYLE;
                _window.ResizeMode = RESIZE_MODE;
                main.ResizeMode = ResizeMode.CanResize;
                main.ResetChromeMargin();
            }
        }

        private void On_chapter_list_click(object sender, RoutedEventArgs e)
        {
            ChapterPopup.IsOpen = !ChapterPopup.IsOpen;
        }

        /// <summary>
        /// Evaluates the script's scroll offset, rounds it to whole pixels and stores it in
        /// ViewModel.ScrollOffset. The slider and RestorePosition read it back from there.
        /// </summary>
        public async Task<int> ReadCurrentPageAsync()
        {
            string result = await WebView.CoreWebView2.ExecuteScriptAsync(ScriptScrollOffset);
            ViewModel.ScrollOffset = (int)Math.Round(AppUtilities.ParseDoubleOrZero(result));
            return ViewModel.ScrollOffset;
        }

        /// <summary>
        /// Reads the viewport size into ViewModel.ScrollTop. Vertical screen counts divide by this
        /// value.
        /// </summary>
        public async Task<double> ReadScrollTopAsync()
        {
            string result = await WebView.CoreWebView2.ExecuteScriptAsync(ScriptViewportSize);
            ViewModel.ScrollTop = AppUtilities.ParseDoubleOrZero(result);
            return ViewModel.ScrollTop;
        }

        /// <summary>
        /// Returns the script's page width, the horizontal distance scrolled per page.
        /// </summary>
        public async Task<double> ReadScrollPositionAsync()
        {
            string result = await WebView.CoreWebView2.ExecuteScriptAsync(ScriptPageWidth);
            return AppUtilities.ParseDoubleOrZero(result);
        }

        /// <summary>
        /// Reads the document's scroll height into ViewModel.ScrollHeight. Vertical progress and
        /// RestorePosition use it.
        /// </summary>
        public async Task<double> ReadPageRatioAsync()
        {
            string result = await WebView.CoreWebView2.ExecuteScriptAsync(ScriptScrollHeight);
            ViewModel.ScrollHeight = AppUtilities.ParseDoubleOrZero(result);
            return ViewModel.ScrollHeight;
        }

        /// <summary>
        /// Content width. The ReverseStep path in OnNavigationCompleted scrolls by it to reach the
        /// last page.
        /// </summary>
        public async Task<double> ReadContentSizeAsync()
        {
            string result = await WebView.CoreWebView2.ExecuteScriptAsync(ScriptContentWidth);
            return AppUtilities.ParseDoubleOrZero(result);
        }

        private void Feedback_click(object sender, RoutedEventArgs e)
        {
            // Opens a modal feedback window owned by the reader's window for the current book ID.
            new FeedbackWindow(ViewModel.CurrentBook.BookID) { Owner = _window }.ShowDialog();
        }

        private void Share_click(object sender, RoutedEventArgs e)
        {
            ContextMenuBuilder.PopulateContextMenu(menu_tool, sender as Button, OnShareItemClick);
        }

        /// <summary>
        /// Builds the target from the book ID, and for sharing also the book name, with the
        /// resolved URL parts. The browser window is shown only when the header matches one of the
        /// two menu headers.
        /// </summary>
        private void OnShareItemClick(object sender, RoutedEventArgs e)
        {
            string header = ((MenuItem)sender).Header.ToString();
            string bookId = ViewModel.CurrentBook.BookID;
            string bookName = ViewModel.CurrentBook.BookName;
            WebViewWindow2 browser = new WebViewWindow2(string.Empty);
            if (header == ReportMenuHeader)
            {
                browser.NavigateToCombinedUrl(ReportUrl, bookId + ReportUrlSuffix);
                browser.Show();
                return;
            }
            if (header == ShareMenuHeader)
            {
                browser.NavigateToCombinedUrl(ShareUrl, bookId + ShareUrlMiddle + bookName + ShareUrlSuffix);
                browser.Show();
            }
        }

        private void Stop_Click_Back(object sender, RoutedEventArgs e)
        {
            // Navigates back first, then restores the window if full screen was on.
            NavigationService.GoBack();
            if (ViewModel.FullScreenMode == true)
            {
                FullScreen(false);
            }
        }

        /// <summary>
        /// Flips the menu-bar flag and closes every popup. On systems flagged IsWindowsBelow8,
        /// focus returns to the WebView.
        /// </summary>
        public void ToggleMenuBar()
        {
            ViewModel.isShowMenuBar = !ViewModel.isShowMenuBar;
            MenuPopup.IsOpen = false;
            ReadingOptionsPopup.IsOpen = false;
            FontPopup.IsOpen = false;
            ChapterPopup.IsOpen = false;
            if (ViewModel.IsWindowsBelow8)
            {
                WebView.Focus();
            }
        }

        /// <summary>
        /// Blank and image links do nothing here, because image navigation is handled in
        /// OnNavigationStarting. External links open in the browser. Otherwise the href is split
        /// into file and fragment.
        /// </summary>
        public async void HandleLinkAsync(string title, string href)
        {
            if (string.IsNullOrWhiteSpace(href))
                return;
            if (EpubLinkResolver.IsImageLink(href))
                return;
            if (EpubLinkResolver.IsExternalLink(href))
            {
                OpenExternalLink(href);
                return;
            }

            string file;
            string fragment;
            EpubLinkResolver.SplitHref(href, out file, out fragment);
            if (!string.IsNullOrEmpty(file))
            {
                // Unknown files are ignored. A link into another chapter stores the fragment for
                // OnNavigationCompleted to scroll to and loads that chapter from its start.
                int chapter = ViewModel.FindChapterIndex(file);
                if (chapter < 0)
                    return;
                if (chapter != ViewModel.currentChapterIndex)
                {
                    ClearAllOpenedPopup();
                    ViewModel.CustomFontName = fragment;
                    UpdateProgress(chapter, ViewModel.StepSize);
                    return;
                }
            }
            // Inside the current chapter, a link without a fragment returns to the top, and one
            // with a fragment shows a footnote or jumps to its anchor.
            if (string.IsNullOrEmpty(fragment))
            {
                ScrollToProgress(0);
                return;
            }
            await ShowFootnoteAsync(title, fragment);
        }

        /// <summary>
        /// Only absolute http and https URIs are accepted, after trimming. Shell execute hands them
        /// to the default handler, and start failures are ignored.
        /// </summary>
        private void OpenExternalLink(string link)
        {
            Uri uri;
            if (!Uri.TryCreate(link.Trim(), UriKind.Absolute, out uri)
                || uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// getFootnote returns the note's HTML as a JSON string, or null. The HTML is converted to
        /// plain text. Non-empty text appears in a dialog titled with the link title, and empty
        /// text makes the view scroll to the anchor.
        /// </summary>
        private async Task ShowFootnoteAsync(string title, string fragment)
        {
            try
            {
                string result = await WebView2Extensions.CallScriptAsync(WebView, ScriptGetFootnote, fragment);
                string text = result == null || result == JsonNull ? string.Empty : result;
                // The script result arrives as a JSON string, so the outer quotes are stripped and
                // its escapes decoded. A JSON null becomes empty.
                if (text.Length >= 2 && text.StartsWith(Quote) && text.EndsWith(Quote))
                {
                    text = Regex.Unescape(text.Substring(1, text.Length - 2));
                }
                // Example: a result of "<p>See note</p>" in quotes becomes <p>See note</p> after
                // unwrapping and then the text "See note".
                string note = (string)new HtmlToTextConverter().Convert(text, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(note))
                {
                    ClearAllOpenedPopup();
                    MessageDialog dialog = new MessageDialog(title, note);
                    dialog.SetFontSize(15);
                    dialog.Owner = Window.GetWindow(this);
                    dialog.Show();
                    return;
                }
                await ScrollToAnchorAsync(fragment);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// An empty anchor returns false without calling the script. Otherwise the script receives
        /// the anchor and whether layout is horizontal, and a result of zero or more counts as
        /// found.
        /// </summary>
        private async Task<bool> ScrollToAnchorAsync(string anchor)
        {
            if (string.IsNullOrEmpty(anchor))
                return false;
            string result = await WebView2Extensions.CallScriptAsync(WebView, ScriptScrollToAnchor, anchor,
                ViewModel.CurrentReadMode == PageDirection.Horizontal);
            return AppUtilities.ParseDoubleOrZero(result) >= 0;
        }

        public void GoToChapter(int chapter)
        {
            // StepSize is the position value that OnNavigationCompleted treats as the chapter
            // start.
            UpdateProgress(chapter, ViewModel.StepSize);
        }

        public void UpdateProgress(int chapter, int position)
        {
            ViewModel.LoadChapter(chapter, position);
        }

        public void UpdateProgressWithFlag(int chapter, bool flag)
        {
            ViewModel.SetPageVisible(chapter, flag);
        }

        public void ShowFirstNotice()
        {
            WPFCustomMessageBox.CustomMessageBox.ShowOK(FirstNoticeMessage, string.Empty, NoticeOkText);
        }

        public void ShowSecondNotice()
        {
            WPFCustomMessageBox.CustomMessageBox.ShowOK(SecondNoticeMessage, string.Empty, NoticeOkText);
        }

        public void ShowLoading()
        {
            LoadingPopup.IsOpen = true;
            LoadingIndicator.Show();
        }

        public void HideWebPanel()
        {
            LoadingIndicator.Hide();
        }

        public void ShowBook(Book book)
        {
            if (WPFCustomMessageBox.CustomMessageBox.ShowYesNo(OpenBookMessage, OpenBookCaption, OpenBookYesText, OpenBookNoText) == MessageBoxResult.Yes)
            {
                OpenBook(book);
            }
        }

        /// <summary>
        /// A null or expired book does nothing. A downloaded book with its file present opens in a
        /// new ReaderPage built with isback true, so that page drops this one from the journal on
        /// load. Otherwise a DownloadPage starts the download.
        /// </summary>
        public void OpenBook(Book book)
        {
            IBookRepository repository = ServiceRegistry.GetAccountProvider();
            if (book == null || repository.IsExpired(book))
            {
                return;
            }
            if (ReadingProgress.IsBookDownloaded(book) && !repository.IsFileMissing(book, AlterFileType))
            {
                try
                {
                    ReaderPage page = new ReaderPage(ViewModel.FindPage(book.BookID, true), true);
                    NavigationService.Navigate(page);
                }
                catch (Exception ex)
                {
                    ((MainWindow2)Application.Current.MainWindow).ReportError(book, ex, AlterFileType);
                }
            }
            else
            {
                DownloadPage page = new DownloadPage(true);
                page.StartDownload(book, BookPageMode);
                NavigationService.Navigate(page);
            }
        }

        public void ShowBookTitle(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// Errors arriving after close are dropped. Handling is queued at Background priority so it
        /// runs after the dispatcher's current work, then reports the error and navigates back.
        /// </summary>
        public void ShowBookError(Book book, Exception error)
        {
            if (_isClosed)
            {
                return;
            }
            bool isFileAccessError = ReadingProgress.IsFileAccessError(error);
            this.Dispatcher.BeginInvoke(new Action(() => HandleBookError(book, error, isFileAccessError)), DispatcherPriority.Background);
        }

        private void HandleBookError(Book book, Exception error, bool isFileAccessError)
        {
            ((MainWindow2)Application.Current.MainWindow).ReportError(book, error, AlterFileType);
            NavigationService.GoBack();
        }

        /// <summary>
        /// Hides the WebView and navigates to the URL. The URL must pass the scheme filter in
        /// OnNavigationStarting, and a finished load runs the normal pipeline, which shows the view
        /// again.
        /// </summary>
        public void ShowBookStatus(string url)
        {
            WebView.Visibility = Visibility.Hidden;
            try
            {
                WebView.CoreWebView2.Navigate(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Closes the popup that hosts the list identified by the key.
        /// </summary>
        public void ShowMessage(string key)
        {
            if (key == Str_menu_return_sidebar)
            {
                ChapterPopup.IsOpen = false;
                return;
            }
            if (key == Str_menu_return_go)
            {
                FontPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Only the bookmark list key closes its popup and resets the view model's view.
        /// </summary>
        public void ShowError(string key)
        {
            if (key == Str_menu_return_sidebar)
            {
                ChapterPopup.IsOpen = false;
                ViewModel.ResetView();
            }
        }

        /// <summary>
        /// Handles a list selection, ignoring an empty selection. For bookmarks, an index equal to
        /// Bookmarks.Count is ignored. A bookmark in the current chapter scrolls to its Position as
        /// progress, and one elsewhere loads its chapter at that position.
        /// </summary>
        public void BindList(ListBox list, string key)
        {
            int index = list.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            if (key == Str_menu_return_sidebar)
            {
                if (index == ViewModel.Bookmarks.Count)
                {
                    return;
                }
                int position = ViewModel.Bookmarks[index].Position;
                if (ViewModel.currentChapterIndex == ViewModel.Bookmarks[index].PackIndex)
                {
                    ScrollToProgress(position);
                }
                else
                {
                    UpdateProgress(ViewModel.Bookmarks[index].PackIndex, position);
                }
                ChapterPopup.IsOpen = false;
                return;
            }
            // For the catalog without a source file path, the link is cut at "#", for example
            // ch3.xhtml#s2 to ch3.xhtml. The chapter becomes the last catalog item whose location
            // contains it, and otherwise stays the list index. A catalog entry in the current
            // chapter does not move the view.
            if (key == Str_menu_return_go)
            {
                FontPopup.IsOpen = false;
                if (ViewModel.SourceFilePath == null || ViewModel.SourceFilePath == string.Empty)
                {
                    BookItem selected = list.SelectedItem as BookItem;
                    int chapter = index;
                    foreach (var (catalogItem, itemIndex) in ViewModel.GetCatalog().GetItems().Select((item, i) => (item, i)))
                    {
                        string link = selected.Link;
                        string target = link;
                        if (link.Contains(AnchorSeparator))
                        {
                            target = link.Substring(0, link.IndexOf(AnchorSeparator));
                        }
                        if (catalogItem.Location().Contains(target))
                        {
                            chapter = itemIndex;
                        }
                    }
                    if (chapter != ViewModel.currentChapterIndex)
                    {
                        GoToChapter(chapter);
                    }
                }
                else
                {
                    // With a source file path, the list index is used directly as the chapter and
                    // loaded at UnsetOffset.
                    UpdateProgress(index, ViewModel.UnsetOffset);
                }
            }
        }

        /// <summary>
        /// Replaces the bookmark list items and redraws the list.
        /// </summary>
        public void ShowBookList(List<BookItem> items)
        {
            ChapterSource.Items = items;
            ChapterListView.RefreshItems();
        }

        /// <summary>
        /// Replaces the catalog list items and redraws the list.
        /// </summary>
        public void UpdateBookList(List<BookItem> items)
        {
            PageSource.Items = items;
            PageListView.RefreshItems();
        }

        /// <summary>
        /// Stop followed by Start restarts the interval, so only the last slider change within it
        /// triggers a scroll.
        /// </summary>
        private void StartProgressTimer()
        {
            _mouseWheelDebounce.IsEnabled = true;
            _mouseWheelDebounce.Stop();
            _mouseWheelDebounce.Start();
        }

        /// <summary>
        /// One-shot: the timer disables itself, turns the current state into progress out of 10000
        /// and scrolls there. Example: page 7 of 28 gives 2500, and offset 1500 of height 6000 also
        /// gives 2500.
        /// </summary>
        private void _mouseWheelDebounce_Tick(object sender, EventArgs e)
        {
            _mouseWheelDebounce.IsEnabled = false;
            double progress = 0;
            if (ViewModel.CurrentReadMode == PageDirection.Horizontal)
            {
                progress = (double)ViewModel.CurrentPage / (double)ViewModel.TotalPage * 10000d;
            }
            else
            {
                progress = ViewModel.ScrollOffset * 10000d / ViewModel.ScrollHeight;
            }
            ScrollToProgress(progress);
        }

        /// <summary>
        /// Acts only while the left button is down and the pointer is over or captured by the
        /// slider, so value changes coming from bindings do not scroll.
        /// </summary>
        private void Slider_pad_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = (Slider)sender;

            if (Mouse.LeftButton != MouseButtonState.Pressed)
                return;
            if (!slider.IsMouseOver && !slider.IsMouseCaptureWithin)
                return;

            if (ViewModel != null)
            {
                if (ViewModel.CurrentReadMode == PageDirection.Horizontal)
                {
                    // In horizontal mode the slider value is one-based, so value 5 means page
                    // index 4.
                    double rawPage = slider.Value - 1.0;

                    if (ViewModel.CurrentPage != rawPage)
                    {
                        ViewModel.CurrentPage = (int)rawPage;
                        StartProgressTimer();
                    }
                }
                else
                {
                    // In vertical mode the slider value is a scroll offset. It also sets Progress
                    // and raises viewportPercentage so the bound percentage text updates during
                    // the drag.
                    double curScrollTop = slider.Value;

                    if (ViewModel.ScrollOffset != curScrollTop)
                    {
                        ViewModel.ScrollOffset = (int)curScrollTop;
                        ViewModel.Progress = (int)curScrollTop;
                        ViewModel.RaisePropertyChanged("viewportPercentage");
                        StartProgressTimer();
                    }
                }
            }
        }

        private void OnReloadRequested(object sender, EventArgs e)
        {
            // Started without awaiting. Confirming the loading indicator reloads the current
            // chapter.
            ViewModel.ReloadChapterAsync();
        }

        private void OnLoadingHidden(object sender, EventArgs e)
        {
            LoadingPopup.IsOpen = false;
        }
    }
}
