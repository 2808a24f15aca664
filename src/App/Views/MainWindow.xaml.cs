/*
 * Runs the application's main window: it starts the app, hosts its pages in a content frame, and
 * decides whether the reading timer counts. The constructor applies the theme and hooks window and
 * system events, then starts an async chain: schema upgrade, then StartupFlow, which loads state,
 * registers the device, handles a one-time token migration, and picks the login or main page
 * before RunUpdaters checks prerequisites. Window activation, minimizing, session lock and suspend
 * feed two flags that UpdateReadingTimerState combines into one host-active value. The window
 * draws its own chrome, so the maximize, location and size handlers keep the border margin and the
 * theme state in step.
 */
using valtara.Business.MyBook.Model;
using valtara.Business.ReadingStats;
using valtara.DataAccess.WebService.StoreAPI.Response;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Win32;
namespace App.Views
{
    public sealed partial class MainWindow2 : Window
    {
        /// <summary>
        /// Set by session lock or disconnect and cleared by unlock or by any window activation;
        /// while true the reading timer is held inactive.
        /// </summary>
        private bool isSessionLocked;
        /// <summary>
        /// Set on a system suspend and cleared on resume or on any window activation; while true
        /// the reading timer is held inactive.
        /// </summary>
        private bool isSuspended;
        private SchemaMigrator schemaMigrator = ServiceLocator.GetPkApi();
        private IAsyncOperations asyncOperations = ServiceRegistry.GetHostProvider();
        private IBookRepository bookRepository = ServiceRegistry.GetAccountProvider();
        private ITextHandler textHandler = ServiceRegistry.GetLanguageManager();
        private WindowThemeState themeState = new WindowThemeState();
        public MainWindow2()
        {
            this.InitializeComponent();
            this.ApplyInitialTheme();
            this.SubscribeSystemEvents();
            // Not awaited, because a constructor cannot await; the window finishes constructing
            // while the schema upgrade runs, and DataContext is set only after the upgrade has
            // completed and StartupFlow has been started.
            this.InitializeAsync();
        }
        private void SubscribeSystemEvents()
        {
            this.Deactivated += this.OnDeactivated;
            this.Activated += this.OnActivated;
            this.StateChanged += this.OnStateChanged;
            SystemEvents.SessionSwitch += this.OnSessionSwitch;
            SystemEvents.PowerModeChanged += this.OnPowerModeChanged;
            this.Closed += this.OnClosed;
        }
        private void UpdateReadingTimerState()
        {
            // All four conditions must hold. For example, an active, non-minimized window with a
            // locked session gives false, so the timer stops.
            bool isActive = this.IsActive && this.WindowState != WindowState.Minimized && !this.isSessionLocked && !this.isSuspended;
            ReadingTimer.Instance.SetHostActive(isActive);
        }
        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            switch (e.Reason)
            {
                case SessionSwitchReason.ConsoleDisconnect:
                case SessionSwitchReason.RemoteDisconnect:
                case SessionSwitchReason.SessionLock:
                    this.isSessionLocked = true;
                    break;

                case SessionSwitchReason.SessionUnlock:
                    this.isSessionLocked = false;
                    break;

                case SessionSwitchReason.RemoteConnect:
                case SessionSwitchReason.SessionLogon:
                // Logon, connect and any other reason return early, leaving the flags and the
                // timer state unchanged.
                default:
                    return;
            }
            this.UpdateReadingTimerStateOnUiThread();
        }
        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                this.isSuspended = true;
            }
            else if (e.Mode == PowerModes.Resume)
            {
                this.isSuspended = false;
                Clock.Resync();
            }
            else
            {
                // Power modes other than Suspend and Resume, such as a status change, return
                // without touching the timer.
                return;
            }
            this.UpdateReadingTimerStateOnUiThread();
        }
        private void UpdateReadingTimerStateOnUiThread()
        {
            // SystemEvents handlers may be raised off the UI thread; the window's properties are
            // read only on the dispatcher thread, so the update is queued there when needed.
            if (this.Dispatcher.CheckAccess())
            {
                this.UpdateReadingTimerState();
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(this.UpdateReadingTimerState));
        }
        private bool IsReaderOpen()
        {
            // True for either reader page type, which OnExitClick then closes in its own way.
            if (this.contentFrame.Content is ReaderPage || this.contentFrame.Content is ReaderPage2)
            {
                return true;
            }
            return false;
        }
        private async Task InitializeAsync()
        {
            await this.schemaMigrator.UpgradeAsync();
            // StartupFlow is async void, so it is not awaited; control returns here once its first
            // await is pending.
            this.StartupFlow();
            this.DataContext = this.themeState;
        }
        public void ApplyInitialTheme()
        {
            this.Title = AppPaths.GetAssemblyDescription();
            this.SetTheme(TextColorScheme.BLACK);
        }
        private async void StartupFlow()
        {
            await this.asyncOperations.LoadAsync();
            await DeviceIdentity.GetInstance().RegisterAsync();
            this.textHandler.ClearText();
            ((MainApplication)Application.Current).SubscribeCoreEvents();
            // One-time token migration. If the current user's encrypted token decrypts to a
            // non-empty string, the app logs in with it, sets flags, clears the session and marks
            // the device migrated, then returns early. If it decrypts to null or empty, the
            // migration flag is cleared and the normal token check below runs.
            if (ConfigProvider.GetInstance().NeedsTokenMigration())
            {
                string token = await AppUtilities.DecryptAsync(this.asyncOperations.GetCurrentUser().EncToken);
                if (!string.IsNullOrEmpty(token))
                {
                    await this.asyncOperations.LoginWithTokenAsync(token);
                    await this.asyncOperations.SetFlagsAsync(true, true, false);
                    await this.asyncOperations.ClearSessionAsync();
                    // The login page with its notice is the first page; the token check below
                    // would navigate a second time.
                    ConfigProvider.GetInstance().SetDeviceMigrated(true);
                    this.NavigateAndShowDialog();
                    MainApplication.IsStarted = true;
                    this.RunUpdaters();
                    return;
                }
                ConfigProvider.GetInstance().SetNeedsTokenMigration(false);
            }
            string userToken = this.asyncOperations.GetAccessToken();
            // A null or empty access token means no signed-in user: the session is cleared and the
            // login page shown. Otherwise the saved path syncs all books before showing the main
            // page.
            if (userToken == null || userToken == string.Empty)
            {
                await this.asyncOperations.ClearSessionAsync();
                this.NavigateToWelcome();
            }
            else
            {
                this.NavigateToSavedPage();
            }
            // Both navigation methods are async void, so updater checks start without waiting for
            // navigation or the book sync to finish.
            this.RunUpdaters();
        }
        private async void NavigateToWelcome()
        {
            LoginPage loginPage = new LoginPage();
            this.contentFrame.NavigationService.Navigate(loginPage);
            MainApplication.IsStarted = true;
        }
        public async void NavigateAndShowDialog()
        {
            // The session is cleared before the login page is shown, and the dialog is modal, so
            // this method stays suspended until the user closes it.
            await this.asyncOperations.ClearSessionAsync();
            LoginPage loginPage = new LoginPage();
            this.contentFrame.NavigationService.Navigate(loginPage);
            MessageDialog dialog = new MessageDialog() { Owner = (MainWindow2)Application.Current.MainWindow };
            dialog.SetDetail(StringExtensions.Translate(""));
            dialog.ShowDialog();
        }
        public async void CheckForUpdates(bool forceCheck)
        {
            FluentResults.Result<GetLatestAutoUpdateAppVerResponse> result = await ServiceRegistry.GetFileStore().CheckForUpdateAsync(forceCheck);
            // A prompt appears only when the call succeeds, returns data, and reports a version
            // above the running one; failures are dropped silently.
            if (result.IsSuccess)
            {
                GetLatestAutoUpdateAppVerResponse data = result.Value;
                if (data != null && AppUtilities.IsVersionAbove(data.UWPAutoUpdateAppVer))
                {
                    RestartPrompt prompt = new RestartPrompt();
                    prompt.ConfirmAndExit(data.UWPNeedUpdateApp, data.UWPAutoUpdateAppUrl);
                }
            }
        }
        public bool ReportError(Book book, Exception ex, string source)
        {
            // The return value tells the caller whether the error was a file access error. Only
            // that kind is recorded against the book, with the exception type name appended to the
            // source, but a message is shown in both cases.
            bool isAccessError = ReadingProgress.IsFileAccessError(ex);
            if (isAccessError)
            {
                this.bookRepository.MarkBookError(book, source + "" + ex.GetType().Name);
            }
            this.ShowMessage(StringExtensions.Translate(isAccessError ? "" : ""));
            return isAccessError;
        }
        public void NavigateBackFrom(Page page, bool removeBackEntry, string message)
        {
            NavigationService navigationService = this.contentFrame.NavigationService;
            // Navigates only if the page is still the frame's content. With a journal A, B and
            // current page C, removeBackEntry drops B, so GoBack lands on A. The message is shown
            // in every case.
            if (this.contentFrame.Content == page)
            {
                if (removeBackEntry)
                {
                    navigationService.RemoveBackEntry();
                }
                if (navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
            }
            this.ShowMessage(message);
        }
        public async void ShowMessage(string message)
        {
            // ShowDialog is modal and blocks until the dialog closes. The owner is the
            // application's main window cast to this type.
            MessageDialog dialog = new MessageDialog() { Owner = (MainWindow2)Application.Current.MainWindow };
            dialog.SetDetail(message);
            dialog.ShowDialog();
        }
        private async void NavigateToSavedPage()
        {
            await this.bookRepository.SyncAllAsync();
            MainPage mainPage = new MainPage();
            this.contentFrame.NavigationService.Navigate(mainPage);
            MainApplication.IsStarted = true;
        }
        private async void RunUpdaters()
        {
            // Waits one second after startup, then counts missing prerequisites so both splash
            // windows share one progress scale.
            await Task.Delay(1000);
            int installCount = 0;
            bool needsWebView = false;
            bool needsRuntime = false;
            if (!AppUtilities.IsRequiredVersionInstalled())
            {
                needsRuntime = true;
                installCount++;
            }
            if (!AppUtilities.IsWebView2Installed())
            {
                needsWebView = true;
                installCount++;
            }
            // Installers run one after another; each run waits for its installer process to exit.
            // Example: if both are missing, the maximum is 4, the runtime splash moves from 1 to 2
            // and the WebView2 splash from 3 to 4; if only WebView2 is missing, the maximum is 2
            // and its splash moves from 0 to 1.
            if (needsRuntime)
            {
                try
                {
                    SplashWindow runtimeSplash = new SplashWindow() { Owner = Window.GetWindow(this) };
                    runtimeSplash.SetMessage(StringExtensions.Translate("") + "");
                    runtimeSplash.SetProgress(1);
                    runtimeSplash.SetMaximum(2 * installCount);
                    runtimeSplash.Show();
                    string installerPath;
                    // The installer path depends on whether the process is 64-bit.
                    if (AppUtilities.Is64Bit())
                    {
                        installerPath = AppDomain.CurrentDomain.BaseDirectory + "";
                    }
                    else
                    {
                        installerPath = AppDomain.CurrentDomain.BaseDirectory + "";
                    }
                    Process.GetProcessById(Process.Start(installerPath, string.Empty).Id).WaitForExit();
                    runtimeSplash.SetProgress(2);
                    runtimeSplash.Close();
                }
                catch
                {
                }
            }
            if (needsWebView)
            {
                try
                {
                    SplashWindow webViewSplash = new SplashWindow() { Owner = Window.GetWindow(this) };
                    webViewSplash.SetMessage(StringExtensions.Translate("") + "");
                    webViewSplash.SetProgress(installCount == 2 ? 3 : 0);
                    webViewSplash.SetMaximum(2 * installCount);
                    webViewSplash.Show();
                    Process.GetProcessById(Process.Start(AppDomain.CurrentDomain.BaseDirectory + "", string.Empty).Id).WaitForExit();
                    webViewSplash.SetProgress(installCount == 2 ? 4 : 1);
                    webViewSplash.Close();
                    Window.GetWindow(this).Activate();
                }
                catch
                {
                }
            }
        }
        public void OnOverlayMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The window has no system title bar: a press on a free area drags it, a double click
            // maximizes it.
            new TitleBarPage().HandleTitleBarMouseDown(sender, e);
        }
        public void ReapplyTheme()
        {
            // Assigning the current value back leaves it unchanged; any effect comes from the
            // theme property's setter.
            this.themeState.theme = this.themeState.theme;
        }
        public void SetTheme(TextColorScheme scheme)
        {
            this.themeState.theme = scheme;
        }
        public void SetOverlayVisible(bool visible)
        {
            if (visible)
            {
                this.overlayGrid.Visibility = Visibility.Visible;
                return;
            }
            // Hidden keeps the overlay's layout space, unlike Collapsed.
            this.overlayGrid.Visibility = Visibility.Hidden;
        }
        public void ResetChromeMargin()
        {
            this.chromeBorder.Margin = new Thickness(0, 0, 0, 0);
        }
        private async void OnExitClick(object sender, RoutedEventArgs e)
        {
            // An open reader is closed before shutdown: ReaderPage through CloseReader,
            // ReaderPage2 through ReleaseResources. The one-second delay runs only in that case,
            // before Shutdown.
            if (this.IsReaderOpen())
            {
                ReaderPage readerPage = this.contentFrame.Content as ReaderPage;
                if (readerPage != null)
                {
                    readerPage.CloseReader();
                }
                else
                {
                    ReaderPage2 readerPage2 = this.contentFrame.Content as ReaderPage2;
                    if (readerPage2 != null)
                    {
                        readerPage2.ReleaseResources();
                    }
                }
                await Task.Delay(1000);
            }
            Application.Current.Shutdown();
        }
        private void OnMaximizeClick(object sender, RoutedEventArgs e)
        {
            this.ToggleMaximize();
        }
        private void OnMinimizeClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        public void ToggleMaximize()
        {
            // Maximized windows get a MaximizedMargin border on every side, and normal windows get
            // none; OnSizeChanged applies the same rule after any resize.
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
                this.chromeBorder.Margin = new Thickness(0, 0, 0, 0);
                return;
            }
            this.WindowState = WindowState.Maximized;
            this.chromeBorder.Margin = new Thickness(MaximizedMargin, MaximizedMargin, MaximizedMargin, MaximizedMargin);
        }
        private void OnLocationChanged(object sender, EventArgs e)
        {
            Window _Self = (Window)sender;
            // Once a move leaves the window in the normal state, the margin is reset to zero.
            if (_Self.WindowState == WindowState.Normal)
            {
                this.chromeBorder.Margin = new Thickness(0, 0, 0, 0);
            }
        }
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Window _Self = (Window)sender;
            if (_Self.WindowState == WindowState.Maximized)
            {
                // Also records the state in themeState, which the window uses as its DataContext
                // after startup.
                this.themeState.windowState = WindowState.Maximized;
                this.chromeBorder.Margin = new Thickness(MaximizedMargin, MaximizedMargin, MaximizedMargin, MaximizedMargin);
            }
            else
            {
                this.themeState.windowState = WindowState.Normal;
                this.chromeBorder.Margin = new Thickness(0, 0, 0, 0);
            }
        }
        private void OnDeactivated(object sender, EventArgs e)
        {
            this.UpdateReadingTimerState();
        }
        private void OnActivated(object sender, EventArgs e)
        {
            // Any activation clears both flags, so a missed unlock or resume event cannot keep the
            // timer stopped.
            this.isSessionLocked = false;
            this.isSuspended = false;
            this.UpdateReadingTimerState();
        }
        private void OnStateChanged(object sender, EventArgs e)
        {
            this.UpdateReadingTimerState();
        }
        private void OnClosed(object sender, EventArgs e)
        {
            // SystemEvents events are static and hold a reference to their handlers; unsubscribing
            // stops them from keeping the closed window alive and from firing on it.
            SystemEvents.SessionSwitch -= this.OnSessionSwitch;
            SystemEvents.PowerModeChanged -= this.OnPowerModeChanged;
        }
        /// <summary>
        /// Margin in pixels applied on every side while maximized, shared by ToggleMaximize and
        /// OnSizeChanged.
        /// </summary>
        public static int MaximizedMargin = 7;
    }
}
