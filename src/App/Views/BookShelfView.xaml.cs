/*
 * Runs a bookshelf page for one collection: LoadCollection builds a BookShelfViewModel for a
 * collection id, makes it the DataContext and refreshes the captions. Clicks, menus and buttons
 * lead to OpenOrDownloadBook, RemoveItemsAsync, DownloadBook or view-model calls.
 * OpenOrDownloadBook picks a file format from the book's isUseAlter flag and the user's preferred
 * format, then opens a reader, shows a DownloadPage or queues a job on downloadScheduler. The
 * scheduler's event handlers find the job's book among the view model's active items by id and
 * update its download state. One ContextMenu field is reused by the filter, sort, shelf-mode and
 * selection menus, and each of them clears it first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FluentResults;
using valtara.Business;
using valtara.Business.MyBook.Model;
using valtara.DataAccess.Database.CollectionDB;
using WPFCustomMessageBox;

namespace App.Views
{
    public sealed partial class BookshelfPage : Page
    {
        /// <summary>
        /// Called by OnViewModelMessage only for messages equal to
        /// ServiceEndpoints.SecondaryEndpoint. While it is null, those messages are dropped.
        /// </summary>
        public ErrorHandler MessageHandler;

        /// <summary>
        /// Replaced on each LoadCollection through SetViewModel and mirrored into DataContext. Most
        /// handlers dereference it without a null check, so both constructors call LoadCollection
        /// before any event can reach them.
        /// </summary>
        private BookShelfViewModel viewModel;

        /// <summary>
        /// Unlike the other constructor, this one also calls InitializeAsync, then
        /// bookRepository.Initialize, and it leaves searchPanel enabled. It loads a fixed
        /// collection key, the same key OnSelectionMenuClick tests to choose which collection
        /// actions to offer.
        /// </summary>
        public BookshelfPage()
        {
            asyncOperations = ServiceRegistry.GetHostProvider();
            bookRepository = ServiceRegistry.GetAccountProvider();
            collectionStore = ServiceRegistry.GetNetworkClient();
            downloadScheduler = TaskScheduler2.GetInstance();
            contextMenu = new ContextMenu();

            // Must come before LoadCollection, because RefreshLabels writes to buttons that the
            // XAML creates here.
            InitializeComponent();

            LoadCollection(CallerCheck.GetString(1061127153));
            LoadBookStoreEvents();
            RegisterDownloadEvents();
            InitializeAsync();

            // Runs after LoadBookStoreEvents, so OnRefreshRequested is already set as the
            // repository's sync callback when Initialize starts.
            bookRepository.Initialize();
        }

        /// <summary>
        /// Field initializers run before either constructor body. The collectionId constructor
        /// relies on them, since it assigns none of these services itself.
        /// </summary>
        private IAsyncOperations asyncOperations = ServiceRegistry.GetHostProvider();
        private IBookRepository bookRepository = ServiceRegistry.GetAccountProvider();
        private ICollectionStore collectionStore = ServiceRegistry.GetNetworkClient();
        /// <summary>
        /// Each page adds its handlers to the object returned here in RegisterDownloadEvents.
        /// </summary>
        private TaskScheduler2 downloadScheduler = TaskScheduler2.GetInstance();

        /// <summary>
        /// Shared by the filter, sort, shelf-mode and selection menus, each of which clears Items
        /// before refilling it. OnPageMouseDown reads IsOpen so that it leaves focus alone while a
        /// menu is showing.
        /// </summary>
        private ContextMenu contextMenu = new ContextMenu();

        /// <summary>
        /// Loads the given collection and registers the events, but skips InitializeAsync and
        /// bookRepository.Initialize, and disables searchPanel.
        /// </summary>
        public BookshelfPage(string collectionId)
        {
            InitializeComponent();

            searchPanel.IsEnabled(false);

            LoadCollection(collectionId);
            LoadBookStoreEvents();
            RegisterDownloadEvents();
        }

        private BookShelfViewModel GetViewModel()
        {
            return viewModel;
        }

        /// <summary>
        /// The reference check skips reassigning DataContext when the same model is passed.
        /// LoadCollection always passes a new instance, so there it always assigns.
        /// </summary>
        private void SetViewModel(BookShelfViewModel model)
        {
            if (viewModel == model)
            {
                return;
            }

            viewModel = model;
            DataContext = viewModel;
        }

        public void LoadCollection(string collectionId)
        {
            // The null-conditional covers the first call from a constructor, when no model exists
            // yet. The old model stops watching before it is replaced.
            viewModel?.StopWatching();
            SetViewModel(new BookShelfViewModel(collectionId));
            // Assignment rather than +=, so this page's handler is the only listener on the new
            // model.
            viewModel.UiEvents = OnViewModelMessage;
            // RefreshLabels also turns manage mode and series mode off, so every collection load
            // starts in the normal shelf view.
            RefreshLabels();
        }

#pragma warning disable CS1998
        private async void OnViewModelMessage(string message)
        {
            // Equals is called on message itself, so a null message throws instead of being
            // ignored.
            if (message.Equals(ServiceEndpoints.SecondaryEndpoint) && MessageHandler != null)
            {
                MessageHandler(message);
            }
        }
#pragma warning restore CS1998

        /// <summary>
        /// Each constructor adds five handlers to the scheduler. Each handler matches the job's Id
        /// against the first book of each active item.
        /// </summary>
        private void RegisterDownloadEvents()
        {
            downloadScheduler.AddTaskCompleted(new TaskScheduler2.TaskEventHandler(OnTaskCompleted));
            downloadScheduler.AddTaskFailed(new TaskScheduler2.TaskEventHandler(OnTaskProgress));
            downloadScheduler.AddTaskStopped(new TaskScheduler2.TaskEventHandler(OnTaskStopped));
            downloadScheduler.AddTaskStarted(new TaskScheduler2.TaskEventHandler(OnTaskStarted));
            downloadScheduler.AddTaskRequeued(new TaskScheduler2.TaskEventHandler(OnTaskRequeued));
        }

        /// <summary>
        /// Called after collection loads, filter and sort changes and OnBackClick. Besides the
        /// captions, it calls OnSyncClick, which leaves manage mode, and then clears IsSeriesMode.
        /// </summary>
        public void RefreshLabels()
        {
            RefreshButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061141370));
            SyncButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061137526));
            ReadAllButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061141367));
            ReadHistoryButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061136190));
            OnSyncClick(null, null);
            GetViewModel().IsSeriesMode = false;
        }

#pragma warning disable CS1998
        public async void InitializeAsync()
        {
        }
#pragma warning restore CS1998

        /// <summary>
        /// The repository's callback is cleared to null and then combined with OnRefreshRequested.
        /// Delegate.Combine(null, h) returns h, so exactly one handler remains and any callback set
        /// by an earlier page is replaced.
        /// </summary>
        public void LoadBookStoreEvents()
        {
            bookRepository.SetSyncOptions((RefreshHandler)null);
            IBookRepository repository = bookRepository;
            repository.SetSyncOptions((RefreshHandler)Delegate.Combine(repository.GetSyncOptions(), new RefreshHandler(OnRefreshRequested)));
        }

        /// <summary>
        /// In search mode only the footer text and the view model's loading flag change, and
        /// LoadingPanel is left as it is. Otherwise LoadingPanel is shown or collapsed from
        /// isShowLoading.
        /// </summary>
        public void UpdateLoadingState(bool isShowLoading, bool isSearchMode)
        {
            if (isSearchMode)
            {
                FooterText.Text = StringExtensions.Translate(CallerCheck.GetString(1061138862));
                viewModel.isShowLoading = isShowLoading;
                return;
            }

            LoadingText.Text = StringExtensions.Translate(CallerCheck.GetString(1061138862));
            LoadingPanel.Visibility = isShowLoading ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A successful sync reloads the current collection only when Value is true, so an
        /// unchanged library keeps its view model. A failure is sent by code: UpdateRequired to
        /// CheckForUpdates, codes 51, LoginRequired and SessionExpired to NavigateAndShowDialog,
        /// FailProgramData and UNEXPECTED_RESPONSE to nothing, and every other code to ShowMessage.
        /// </summary>
        public async Task RefreshCollectionAsync(bool forceRefresh)
        {
            // The cast runs before the await and throws InvalidCastException when the main window
            // is not a MainWindow2.
            MainWindow2 mainWindow = (MainWindow2)Application.Current.MainWindow;
            Result<bool> result = await bookRepository.SyncLibraryAsync(forceRefresh);
            if (result.IsSuccess)
            {
                if (result.Value)
                {
                    LoadCollection(GetViewModel().CurrentCollectionID);
                }
                return;
            }

            // Requires a failed result to carry at least one error, the first being a Failure.
            // Otherwise the index or the cast throws.
            Failure failure = (Failure)result.Errors[0];
            if (failure.Code == Failure.FailureCode.UpdateRequired)
            {
                mainWindow.CheckForUpdates(true);
            }
            else if (failure.Code == 51 || failure.Code == Failure.FailureCode.LoginRequired || failure.Code == Failure.FailureCode.SessionExpired)
            {
                mainWindow.NavigateAndShowDialog();
            }
            else if (failure.Code != Failure.FailureCode.FailProgramData && failure.Code != Failure.FailureCode.UNEXPECTED_RESPONSE)
            {
                mainWindow.ShowMessage(failure.Message);
            }
        }

        /// <summary>
        /// Both a failed check and a check that found no changes return false. A true result has
        /// already reloaded the current collection before it returns.
        /// </summary>
        public async Task<bool> CanRefreshAsync()
        {
            Result<bool> result = await bookRepository.CheckForChangesAsync();
            if (!result.IsSuccess)
            {
                return false;
            }

            bool hasChanges = result.Value;
            if (hasChanges)
            {
                LoadCollection(GetViewModel().CurrentCollectionID);
            }
            return hasChanges;
        }

        /// <summary>
        /// Queries GetFileStore().CheckForUpdateAsync(false). When the query succeeds and
        /// IsVersionAbove accepts the non-null result's UWPAutoUpdateAppVer, a RestartPrompt gets
        /// the result's need-update flag and URL. A failed query is ignored without a message.
        /// </summary>
        public async void OnDownloadProgressChanged()
        {
            var result = await ServiceRegistry.GetFileStore().CheckForUpdateAsync(false);
            if (result.IsSuccess)
            {
                var latest = result.Value;
                if (latest != null && AppUtilities.IsVersionAbove(latest.UWPAutoUpdateAppVer))
                {
                    RestartPrompt prompt = new RestartPrompt();
                    prompt.ConfirmAndExit(latest.UWPNeedUpdateApp, latest.UWPAutoUpdateAppUrl);
                }
            }
        }

        private void OnPageMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs only while no context menu is open. It then drops keyboard focus and shows the
            // placeholder again if the search box is empty.
            if (!contextMenu.IsOpen)
            {
                Keyboard.ClearFocus();
                SearchPlaceholder.Visibility = SearchBox.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
            }
        }

        private void OnItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // On a double click the second press has ClickCount 2 and returns here, so the first
            // press alone acts and a book is not opened twice.
            if (e.ClickCount > 1) { return; }

            BookShelfItem item = ((StackPanel)sender).DataContext as BookShelfItem;
            if (item != null)
            {
                // Checked in this order: in manage mode a click only toggles selection, a series
                // item opens its series, and any other item opens its first book.
                if (GetViewModel().IsManageBook) { GetViewModel().ToggleItemSelection(item); return; }
                if (item.IsSeries) { GetViewModel().OpenSeries(item); return; }
                OpenBook(item.Books.FirstOrDefault());
            }
        }

        private void OnItemMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ignored in manage mode. The menu appears at the click's screen position, found
            // through GetScreenPoint.
            if (!GetViewModel().IsManageBook)
            {
                object dataContext = ((StackPanel)sender).DataContext;
                ShowActionMenu(dataContext as BookShelfItem, GetScreenPoint((Visual)sender, e.GetPosition((IInputElement)sender)));
            }
        }

        /// <summary>
        /// PointToScreen throws InvalidOperationException for a visual that has no presentation
        /// source. The fallback is the centre of the page's window or the main window. For example,
        /// Left 100, Top 50, ActualWidth 800 and ActualHeight 600 give (500, 350). With no window
        /// at all the result is (0, 0).
        /// </summary>
        private Point GetScreenPoint(Visual visual, Point point)
        {
            try
            {
                return visual.PointToScreen(point);
            }
            catch (InvalidOperationException)
            {
                Window window = Window.GetWindow(this) ?? Application.Current.MainWindow;
                if (window != null)
                {
                    return new Point(window.Left + (window.ActualWidth / 2), window.Top + (window.ActualHeight / 2));
                }
                return new Point(0, 0);
            }
        }

#pragma warning disable CS1998
        /// <summary>
        /// Passes downloadDirectly false, so a book that is not downloaded leads to ShowBookPage
        /// instead of a queued download.
        /// </summary>
        private async void OpenBook(Book book)
        {
            OpenOrDownloadBook(book, false);
        }
#pragma warning restore CS1998

        private void OpenOrDownloadBook(Book selectedBook, bool downloadDirectly)
        {
            string archiveFormat = CallerCheck.GetString(1061145003);
            string pageFormat = CallerCheck.GetString(1061145167);

            // Later steps use the repository's copy of the book. selectedBook supplies only the id
            // and the expiry check.
            Book book = bookRepository.GetBook(selectedBook.BookID);
            // An expired book returns silently, with no message.
            if (bookRepository.IsExpired(selectedBook))
            {
                return;
            }

            // A book whose ContentType or FileType matches these fixed keys shows a message dialog
            // and is never opened or downloaded.
            if (book.ContentType == CallerCheck.GetString(1061145205) || book.FileType.Equals(CallerCheck.GetString(1061100071)))
            {
                ShowMessageDialog(CallerCheck.GetString(1061100074), CallerCheck.GetString(1061100129));
                return;
            }

            bool isDownloaded = ReadingProgress.IsBookDownloaded(book);
            // A book counted as downloaded whose file the repository reports missing is handled as
            // not downloaded, and its BookSelectionMap entry is dropped.
            if (isDownloaded && bookRepository.IsFileMissing(book, CallerCheck.GetString(1061099894)))
            {
                isDownloaded = false;
                GetViewModel().BookSelectionMap.Remove(book.BookID);
            }

            if (isDownloaded)
            {
                // isUseAlter 1 makes AlterFileType the effective type, and any other value uses
                // FileType. Only the archive format opens in ReaderPage; every other type goes to
                // OpenBookViewer.
                string fileType = book.isUseAlter == 1 ? book.AlterFileType : book.FileType;
                if (fileType.Equals(archiveFormat))
                {
                    OpenBookReader(book);
                    return;
                }
                OpenBookViewer(book);
                return;
            }

            // Every format choice below ends here: downloadDirectly queues a download that is not
            // placed first, and otherwise a DownloadPage is shown for the chosen type.
            void Proceed(string fileType)
            {
                if (downloadDirectly)
                {
                    DownloadBook(book, fileType, false);
                    return;
                }
                ShowBookPage(book, fileType);
            }

            // When isUseAlter is -1 and an alternate exists, the stored preference decides: 1
            // chooses the page format, 2 the archive format, and any other value asks the user.
            // isUseAlter 1 chooses archive only when AlterFileType equals it, else page format.
            // All other books use FileType unchanged.
            if (book.isUseAlter == -1 && book.AlterIsAvailable)
            {
                int preferredFormat = asyncOperations.GetCurrentUser().PreferredReadingFormat;
                if (preferredFormat == 1)
                {
                    Proceed(pageFormat);
                    return;
                }
                if (preferredFormat == 2)
                {
                    Proceed(archiveFormat);
                    return;
                }

                // Only a true ShowDialog result continues, and the returned message is compared
                // with two keys. These keys also label the No and Yes buttons in
                // OnDownloadSelectedClick. Any other message or a cancel does nothing.
                ConfirmDialog chooser = new ConfirmDialog();
                chooser.Owner = Window.GetWindow(this);
                if (chooser.ShowDialog() == true)
                {
                    if (chooser.GetMessage() == CallerCheck.GetString(1061099872))
                    {
                        if (chooser.IsConfirmed())
                        {
                            // Stores the choice so later opens skip the dialog. The call is not
                            // awaited, so Proceed runs before the preference is saved.
                            asyncOperations.SetPreferredReadingFormatAsync(1);
                        }
                        Proceed(pageFormat);
                        return;
                    }
                    if (chooser.GetMessage() == CallerCheck.GetString(1061099670))
                    {
                        if (chooser.IsConfirmed())
                        {
                            asyncOperations.SetPreferredReadingFormatAsync(2);
                        }
                        Proceed(archiveFormat);
                    }
                }
            }
            else if (book.isUseAlter == 1)
            {
                Proceed(book.AlterFileType.Equals(archiveFormat) ? archiveFormat : pageFormat);
            }
            else
            {
                Proceed(book.FileType);
            }
        }

        private void OnOpenBookMenuClick(object sender, RoutedEventArgs e)
        {
            // Expects a BookShelfItem as DataContext, unlike the delete and remove handlers, which
            // expect a List<BookShelfItem>.
            BookShelfItem item = ((MenuItem)sender).DataContext as BookShelfItem;
            OpenOrDownloadBook(item.Books.FirstOrDefault(), false);
        }

        public void OpenBookReader(Book book)
        {
            try
            {
                // Viewer options come from the repository by book id. Any exception from building
                // or navigating goes to HandleOpenError with this path's message key.
                ReaderPage readerPage = new ReaderPage(bookRepository.GetViewerOptions(book.BookID, false), false);
                ((MainWindow2)Application.Current.MainWindow).contentFrame.NavigationService.Navigate(readerPage);
            }
            catch (Exception ex)
            {
                HandleOpenError(book, ex, CallerCheck.GetString(1061099675));
            }
        }

        public void OpenBookViewer(Book book)
        {
            // Zero or a negative PackSize shows a translated message box and does not navigate.
            // For example, PackSize 0 stops here.
            if (book.PackSize <= 0)
            {
                MessageBox.Show(StringExtensions.Translate(CallerCheck.GetString(1061135247)));
                return;
            }

            try
            {
                ReaderPage2 readerPage = new ReaderPage2(new ReaderState2(book.BookID, false), false);
                ((MainWindow2)Application.Current.MainWindow).contentFrame.NavigationService.Navigate(readerPage);
            }
            catch (Exception ex)
            {
                HandleOpenError(book, ex, CallerCheck.GetString(1061099702));
            }
        }

        private void HandleOpenError(Book book, Exception ex, string message)
        {
            // Clean-up runs only when ReportError returns true and a book was given. It drops the
            // book's selection entry and clears IsBookDownloadFinish on the first active item
            // whose first book has the same id. A null item list counts as empty.
            if (((MainWindow2)Application.Current.MainWindow).ReportError(book, ex, message) && book != null)
            {
                GetViewModel().BookSelectionMap.Remove(book.BookID);
                IEnumerable<BookShelfItem> items = GetViewModel().GetActiveItems();
                foreach (BookShelfItem item in items ?? Enumerable.Empty<BookShelfItem>())
                {
                    if (item.Books.FirstOrDefault()?.BookID == book.BookID)
                    {
                        item.IsBookDownloadFinish = false;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// This is the repository's sync callback set in LoadBookStoreEvents. The selection map is
        /// cleared before the sync, and after it the books and series view are reloaded. The filter
        /// is reset unless it is empty or ConfigText01.
        /// </summary>
        private async void OnRefreshRequested()
        {
            viewModel.BookSelectionMap.Clear();
            await bookRepository.SyncBookAsync(0);
            viewModel.LoadBooks();
            viewModel.RefreshSeriesView();
            if (!string.IsNullOrEmpty(viewModel.ActiveFilterKey) && viewModel.ActiveFilterKey != ConfigTexts.ConfigText01)
            {
                GetViewModel().ApplyFilterKey((string)null);
            }
        }

        private async void OnDeleteItemsClick(object sender, RoutedEventArgs e)
        {
            // DataContext is the one-item list that ShowActionMenu's bind attaches.
            List<BookShelfItem> items = ((MenuItem)sender).DataContext as List<BookShelfItem>;
            await RemoveItemsAsync(items, true);
        }

        private async void OnRemoveItemsClick(object sender, RoutedEventArgs e)
        {
            List<BookShelfItem> items = ((MenuItem)sender).DataContext as List<BookShelfItem>;
            await RemoveItemsAsync(items, false);
        }

        /// <summary>
        /// deleteFiles selects DeleteBooksAsync (mark finished) over MarkBooksUnfinishedAsync. A null list, no connection,
        /// or no matching books returns before the loading flag is set.
        /// </summary>
        private async Task RemoveItemsAsync(List<BookShelfItem> items, bool deleteFiles)
        {
            if (items == null)
            {
                return;
            }

            if (!ConnectionChecker.IsConnected())
            {
                ShowMessageDialog(StringExtensions.Translate(CallerCheck.GetString(1061135773)), StringExtensions.Translate(CallerCheck.GetString(1061149263)));
                return;
            }

            // Books from all items are flattened, filtered by MatchesRemoveMode and reduced to
            // distinct ids. For example, unmarking a series item with three books, two of them
            // finished, sends two ids, and a book that appears in two items is sent once.
            List<string> bookIds = items
                .SelectMany(item => item.Books)
                .Where(book => MatchesRemoveMode(book, deleteFiles))
                .Select(book => book.BookID)
                .Distinct()
                .ToList();
            if (bookIds.Count == 0)
            {
                return;
            }

            // The loading flag covers only the repository call. It is cleared before the follow-up
            // sync.
            viewModel.isShowLoading = true;
            Result result = deleteFiles
                ? await bookRepository.DeleteBooksAsync(bookIds)
                : await bookRepository.MarkBooksUnfinishedAsync(bookIds);
            viewModel.isShowLoading = false;

            // Success resyncs, reloads, and resets the filter unless it is empty or ConfigText01,
            // like OnRefreshRequested. Failure shows a dialog built from fixed keys.
            if (result.IsSuccess)
            {
                await bookRepository.SyncBookAsync(0);
                viewModel.LoadBooks();
                viewModel.RefreshSeriesView();
                if (!string.IsNullOrEmpty(viewModel.ActiveFilterKey) && viewModel.ActiveFilterKey != ConfigTexts.ConfigText01)
                {
                    GetViewModel().ApplyFilterKey((string)null);
                }
                return;
            }

            ShowMessageDialog(StringExtensions.Translate(CallerCheck.GetString(1061135773)), StringExtensions.Translate(CallerCheck.GetString(1061100225)));
        }

        /// <summary>
        /// Sends the ids of every shown book to DeleteBooksAsync (mark finished). Unlike the remove
        /// path, it always resets the filter afterwards.
        /// </summary>
        private async void OnSyncAllClick(object sender, RoutedEventArgs e)
        {
            if (!ConnectionChecker.IsConnected())
            {
                ShowMessageDialog(StringExtensions.Translate(CallerCheck.GetString(1061135773)), StringExtensions.Translate(CallerCheck.GetString(1061149263)));
                return;
            }

            // Whatever GetDistinctNames returns is passed as the id list. An empty list returns
            // before the connection-independent work and never sets the loading flag.
            List<string> names = viewModel.GetDistinctNames();
            if (names.Count == 0)
            {
                return;
            }

            viewModel.isShowLoading = true;
            Result result = await bookRepository.DeleteBooksAsync(names);
            viewModel.isShowLoading = false;

            if (result.IsSuccess)
            {
                await bookRepository.SyncBookAsync(0);
                viewModel.LoadBooks();
                viewModel.RefreshSeriesView();
                GetViewModel().ApplyFilterKey((string)null);
                return;
            }

            ShowMessageDialog(StringExtensions.Translate(CallerCheck.GetString(1061135773)), StringExtensions.Translate(CallerCheck.GetString(1061100225)));
        }

        private void OnShowDownloadsClick(object sender, RoutedEventArgs e)
        {
            // After the filter is applied, RefreshLabels also leaves manage mode.
            GetViewModel().ApplyFilterKey(ConfigTexts.ConfigText12);
            RefreshLabels();
        }

        private void ShowBookPage(Book book, string fileType)
        {
            // StartDownload is called on the page before navigation, so the download begins
            // whether or not navigation succeeds.
            DownloadPage bookPage = new DownloadPage(false);
            bookPage.StartDownload(book, fileType);
            ((MainWindow2)Application.Current.MainWindow).contentFrame.NavigationService.Navigate(bookPage);
        }

        /// <summary>
        /// Returns without a menu when the item or its first book is null. The first book's flags
        /// decide which of four action sets is built: series, sample without ValidThroughDate,
        /// dated and expired, or a regular book. canUseStore gates every store, web and author
        /// action.
        /// </summary>
        private void ShowActionMenu(BookShelfItem item, Point position)
        {
            if (item == null)
            {
                return;
            }

            Book book = item.Books.FirstOrDefault();
            if (book == null)
            {
                return;
            }

            bool canUseStore = AppUtilities.IsUpToDate();
            List<BookShelfItem> selection = new List<BookShelfItem> { item };
            // bind(tag, handler) makes an Action that calls handler with a new MenuItem whose
            // DataContext is tag. For example, bind(selection, OnMoveClick)() runs OnMoveClick,
            // which casts that DataContext to List<BookShelfItem>, so the handlers serve both the
            // context menus and this window.
            Func<object, RoutedEventHandler, Action> bind = (tag, handler) => () => handler(new MenuItem { DataContext = tag }, new RoutedEventArgs());

            List<DialogRequest> headerActions = new List<DialogRequest>();
            List<DialogRequest> primaryActions = new List<DialogRequest>();
            List<DialogRequest> bookActions = new List<DialogRequest>();
            List<DialogRequest> storeActions = new List<DialogRequest>();

            DialogRequest storeAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061134359)), CallerCheck.GetString(1061099558), bind(item, OnOpenBookStoreClick));
            DialogRequest moveAction = new DialogRequest(string.Concat(StringExtensions.Translate(CallerCheck.GetString(1061141231)), CallerCheck.GetString(1061128087), StringExtensions.Translate(CallerCheck.GetString(1061141042))), CallerCheck.GetString(1061099585), bind(selection, OnMoveClick));
            DialogRequest webAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061139445)), CallerCheck.GetString(1061099624), bind(item, OnOpenWebPageClick));
            DialogRequest feedbackAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061137781)), CallerCheck.GetString(1061101490), bind(item, OnFeedbackClick));
            // The series, subscription and author labels join a translated prefix, a separator key
            // and the first book's SeriesName, SubsName or BookAuthor.
            DialogRequest seriesAction = new DialogRequest(string.Concat(StringExtensions.Translate(CallerCheck.GetString(1061141247)), CallerCheck.GetString(1061128087), book.SeriesName), CallerCheck.GetString(1061101533), bind(item, OnOpenSeriesClick));
            DialogRequest subscriptionAction = new DialogRequest(string.Concat(StringExtensions.Translate(CallerCheck.GetString(1061141247)), CallerCheck.GetString(1061128087), book.SubsName), CallerCheck.GetString(1061101533), bind(item, OnOpenSubscriptionClick));
            DialogRequest authorAction = new DialogRequest(string.Concat(StringExtensions.Translate(CallerCheck.GetString(1061141247)), CallerCheck.GetString(1061128087), book.BookAuthor), CallerCheck.GetString(1061101542), bind(item, OnOpenAuthorClick));
            DialogRequest downloadAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061145542)), CallerCheck.GetString(1061101327), bind(item, OnDownloadClick));
            DialogRequest pageFormatAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061141982)), CallerCheck.GetString(1061101327), bind(item, OnDownloadPageFormatClick));
            DialogRequest archiveFormatAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061141944)), CallerCheck.GetString(1061101327), bind(item, OnDownloadArchiveFormatClick));
            DialogRequest resetAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061134524)), CallerCheck.GetString(1061101399), bind(selection, OnResetProgressClick));

            DialogRequest sampleMoveAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061134478)), CallerCheck.GetString(1061101399), bind(selection, OnMoveClick));
            sampleMoveAction.SetIsDefault(true);
            DialogRequest sampleStoreAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061137498)), CallerCheck.GetString(1061101425), bind(item, OnOpenBookStoreClick));
            sampleStoreAction.SetIsModal(true);

            bool isFinished = book.IsFinished == 1;
            // The label and the handler both follow IsFinished. A finished book (1) gets the
            // unmark path through OnRemoveItemsClick, and any other value gets the mark path
            // through OnDeleteItemsClick.
            DialogRequest finishAction = new DialogRequest(StringExtensions.Translate(isFinished ? CallerCheck.GetString(1061099718) : CallerCheck.GetString(1061099682)), CallerCheck.GetString(1061101212), bind(selection, isFinished ? new RoutedEventHandler(OnRemoveItemsClick) : new RoutedEventHandler(OnDeleteItemsClick)));
            DialogRequest deleteAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061099768)), CallerCheck.GetString(1061101212), bind(selection, OnDeleteItemsClick));
            DialogRequest removeAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061099544)), CallerCheck.GetString(1061101212), bind(selection, OnRemoveItemsClick));

            if (item.IsSeries)
            {
                // Both finish actions are offered together when any book in the series can change
                // its finished state. RemoveItemsAsync then filters the books per mode.
                if (item.Books.Any(CanChangeFinishedState))
                {
                    primaryActions.Add(deleteAction);
                    primaryActions.Add(removeAction);
                }
                if (canUseStore)
                {
                    primaryActions.Add(webAction);
                }
                primaryActions.Add(feedbackAction);
                bookActions.Add(moveAction);
                if (canUseStore)
                {
                    storeActions.Add(storeAction);
                }
                // Store lookups for a series use the first book's ids. A positive SeriesID wins
                // over SubsID, and neither is offered without canUseStore.
                if (book.SeriesID > 0 && canUseStore)
                {
                    storeActions.Add(seriesAction);
                }
                else if (book.SubsID > 0 && canUseStore)
                {
                    storeActions.Add(subscriptionAction);
                }
            }
            else if (string.IsNullOrEmpty(book.ValidThroughDate) && book.IsSample)
            {
                if (canUseStore)
                {
                    headerActions.Add(sampleStoreAction);
                }
                bookActions.Add(sampleMoveAction);
                if (ReadingProgress.IsBookDownloaded(book))
                {
                    bookActions.Add(resetAction);
                }
                if (book.AlterIsAvailable)
                {
                    bookActions.Add(pageFormatAction);
                    bookActions.Add(archiveFormatAction);
                }
                else
                {
                    bookActions.Add(downloadAction);
                }
                if (canUseStore)
                {
                    primaryActions.Add(feedbackAction);
                    storeActions.Add(authorAction);
                }
            }
            else if (!string.IsNullOrEmpty(book.ValidThroughDate) && bookRepository.IsExpired(book))
            {
                if (canUseStore)
                {
                    headerActions.Add(sampleStoreAction);
                }
                bookActions.Add(sampleMoveAction);
                if (canUseStore)
                {
                    primaryActions.Add(feedbackAction);
                    storeActions.Add(authorAction);
                }
            }
            else
            {
                // A regular book gets the finish toggle only when CanMarkAsFinished is set. Its
                // download actions follow the same AlterIsAvailable rule as samples.
                if (book.CanMarkAsFinished)
                {
                    primaryActions.Add(finishAction);
                }
                if (canUseStore)
                {
                    primaryActions.Add(webAction);
                    primaryActions.Add(feedbackAction);
                }
                bookActions.Add(moveAction);
                if (ReadingProgress.IsBookDownloaded(book))
                {
                    bookActions.Add(resetAction);
                }
                if (book.AlterIsAvailable)
                {
                    bookActions.Add(pageFormatAction);
                    bookActions.Add(archiveFormatAction);
                }
                else
                {
                    bookActions.Add(downloadAction);
                }
                if (canUseStore)
                {
                    storeActions.Add(storeAction);
                    storeActions.Add(authorAction);
                }
            }

            // Groups appear in the order header, primary, book, store, and empty lists are left
            // out. Store actions are nested under a single request through SetActions, which forms
            // its own last group. With no groups, no window opens.
            List<ItemList> groups = new List<ItemList>();
            if (headerActions.Count > 0)
            {
                groups.Add(new ItemList(headerActions));
            }
            if (primaryActions.Count > 0)
            {
                groups.Add(new ItemList(primaryActions));
            }
            if (bookActions.Count > 0)
            {
                groups.Add(new ItemList(bookActions));
            }
            if (storeActions.Count > 0)
            {
                DialogRequest moreAction = new DialogRequest(StringExtensions.Translate(CallerCheck.GetString(1061101222)), CallerCheck.GetString(1061101278), (Action)null);
                moreAction.SetIsVisible(true);
                moreAction.SetHelpText(StringExtensions.Translate(CallerCheck.GetString(1061101222)));
                moreAction.SetActions(new List<ItemList> { new ItemList(storeActions) });
                groups.Add(new ItemList(new List<DialogRequest> { moreAction }));
            }

            if (groups.Count == 0)
            {
                return;
            }

            try
            {
                // ShowDialog blocks until the window closes. Then the callback from GetOnClosed
                // runs if it is not null. Any exception from the window or the callback is caught
                // here and produces no message.
                ActionMenuWindow menuWindow = new ActionMenuWindow(groups, item.FirstThumbPath, position) { Owner = Window.GetWindow(this) };
                menuWindow.ShowDialog();
                menuWindow.GetOnClosed()?.Invoke();
            }
            catch (Exception)
            {
            }
        }

        private async void OnMoveClick(object sender, RoutedEventArgs e)
        {
            List<BookShelfItem> items = ((MenuItem)sender).DataContext as List<BookShelfItem>;
            // Without a connection nothing moves and a dialog with fixed keys appears. When
            // TryRemoveItemsAsync returns true, the current collection is rebuilt from scratch.
            if (!ConnectionChecker.IsConnected())
            {
                ShowMessageDialog(CallerCheck.GetString(1061100259), CallerCheck.GetString(1061100037));
                return;
            }

            if (await viewModel.TryRemoveItemsAsync(items))
            {
                LoadCollection(GetViewModel().CurrentCollectionID);
            }
        }

        private async void OnDownloadClick(object sender, RoutedEventArgs e)
        {
            BookShelfItem item = ((MenuItem)sender).DataContext as BookShelfItem;
            Book book = item.Books.FirstOrDefault();
            // The selection reset is awaited before queuing. This plain download uses the book's
            // own FileType with queueFirst true, while the two format variants below pass fixed
            // formats and queueFirst false.
            await viewModel.ResetSelectionAsync(new List<BookShelfItem> { item });
            DownloadBook(book, book.FileType, true);
        }

        private async void OnDownloadPageFormatClick(object sender, RoutedEventArgs e)
        {
            BookShelfItem item = ((MenuItem)sender).DataContext as BookShelfItem;
            Book book = item.Books.FirstOrDefault();
            await viewModel.ResetSelectionAsync(new List<BookShelfItem> { item });
            DownloadBook(book, CallerCheck.GetString(1061145167), false);
        }

        private async void OnDownloadArchiveFormatClick(object sender, RoutedEventArgs e)
        {
            BookShelfItem item = ((MenuItem)sender).DataContext as BookShelfItem;
            Book book = item.Books.FirstOrDefault();
            await viewModel.ResetSelectionAsync(new List<BookShelfItem> { item });
            DownloadBook(book, CallerCheck.GetString(1061145003), false);
        }

        private void OnOpenWebPageClick(object sender, RoutedEventArgs e)
        {
            // The book id plus a suffix key is combined with a base key by NavigateToCombinedUrl.
            // The window is shown without blocking.
            string bookId = (((MenuItem)sender).DataContext as BookShelfItem).Books.FirstOrDefault().BookID;
            WebViewWindow2 webWindow = new WebViewWindow2(string.Empty);
            webWindow.NavigateToCombinedUrl(CallerCheck.GetString(1061101306), bookId + CallerCheck.GetString(1061093814));
            webWindow.Show();
        }

        private void OnFeedbackClick(object sender, RoutedEventArgs e)
        {
            Window mainWindow = Application.Current.MainWindow;
            // Modal, owned by the main window, keyed by the first book's id.
            new FeedbackWindow((((MenuItem)sender).DataContext as BookShelfItem).Books.FirstOrDefault().BookID) { Owner = mainWindow }.ShowDialog();
        }

#pragma warning disable CS1998
        private async void OnResetProgressClick(object sender, RoutedEventArgs e)
        {
            List<BookShelfItem> items = ((MenuItem)sender).DataContext as List<BookShelfItem>;
            // The task is discarded, so the handler returns before the reset finishes.
            _ = viewModel.ResetSelectionAsync(items);
        }
#pragma warning restore CS1998

        private async void OnOpenBookStoreClick(object sender, RoutedEventArgs e)
        {
            BookShelfItem item = ((MenuItem)sender).DataContext as BookShelfItem;
            // The URL joins a base key, the unescaped book id, a separator key and the access
            // token. UseShellExecute hands the string to the operating system's default handler.
            string token = await asyncOperations.GetAccessTokenAsync();
            Process.Start(new ProcessStartInfo(string.Concat(CallerCheck.GetString(1061145913), item.Books.FirstOrDefault().BookID, CallerCheck.GetString(1061145980), token)) { UseShellExecute = true });
        }

        private async void OnOpenSeriesClick(object sender, RoutedEventArgs e)
        {
            BookShelfItem item = ((MenuItem)sender).DataContext as BookShelfItem;
            string token = await asyncOperations.GetAccessTokenAsync();
            // Names are escaped with Uri.EscapeDataString, with null turned into an empty string.
            // For example, "A & B" becomes "A%20%26%20B".
            Process.Start(new ProcessStartInfo(string.Concat(CallerCheck.GetString(1061145756), Uri.EscapeDataString(item.Books.FirstOrDefault().SeriesName ?? string.Empty), CallerCheck.GetString(1061145980), token)) { UseShellExecute = true });
        }

        private async void OnOpenSubscriptionClick(object sender, RoutedEventArgs e)
        {
            BookShelfItem item = ((MenuItem)sender).DataContext as BookShelfItem;
            string token = await asyncOperations.GetAccessTokenAsync();
            Process.Start(new ProcessStartInfo(string.Concat(CallerCheck.GetString(1061145756), Uri.EscapeDataString(item.Books.FirstOrDefault().SubsName ?? string.Empty), CallerCheck.GetString(1061145980), token)) { UseShellExecute = true });
        }

        private async void OnOpenAuthorClick(object sender, RoutedEventArgs e)
        {
            BookShelfItem item = ((MenuItem)sender).DataContext as BookShelfItem;
            string token = await asyncOperations.GetAccessTokenAsync();
            Process.Start(new ProcessStartInfo(string.Concat(CallerCheck.GetString(1061145845), Uri.EscapeDataString(item.Books.FirstOrDefault().BookAuthor ?? string.Empty), CallerCheck.GetString(1061145980), token)) { UseShellExecute = true });
        }

        private void OnSearchKeyUp(object sender, KeyEventArgs e)
        {
            // Copies the whole box text into the view model on every key release, including keys
            // that do not change the text.
            viewModel.SearchText = SearchBox.Text;
        }

        private void OnFilterMenuClick(object sender, RoutedEventArgs e)
        {
            // The menu's style comes from an application resource key, and FindResource throws if
            // that key is absent.
            contextMenu.Style = (Style)Application.Current.FindResource(CallerCheck.GetString(1061143645));
            contextMenu.Items.Clear();

            string[] filterKeys =
            {
                ConfigTexts.ConfigText01, ConfigTexts.ConfigText02, ConfigTexts.ConfigText03,
                ConfigTexts.ConfigText04, ConfigTexts.ConfigText05, ConfigTexts.ConfigText06,
                ConfigTexts.ConfigText08, ConfigTexts.ConfigText09, ConfigTexts.ConfigText10,
                ConfigTexts.ConfigText11, ConfigTexts.ConfigText12, ConfigTexts.ConfigText13
            };
            foreach (string filterKey in filterKeys)
            {
                // The header is the translated key, and OnFilterItemClick turns it back with
                // TranslateBack, so the two must be inverses. Each item is passed the current
                // FilterDisplayName for ApplyIconForHeader.
                MenuItem menuItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(filterKey), new RoutedEventHandler(OnFilterItemClick), null, null, true);
                AppUtilities.ApplyIconForHeader(menuItem, GetViewModel().FilterDisplayName);
                contextMenu.Items.Add(menuItem);
            }

            contextMenu.PlacementTarget = sender as Button;
            contextMenu.IsOpen = true;
        }

        private void OnFilterItemClick(object sender, RoutedEventArgs e)
        {
            string header = ((MenuItem)sender).Header as string;
            // For example, the translated text of ConfigText12 comes back as ConfigText12 and is
            // applied as the filter key.
            GetViewModel().ApplyFilterKey(StringExtensions.TranslateBack(header));
            RefreshLabels();
        }

        private void OnSortMenuClick(object sender, RoutedEventArgs e)
        {
            contextMenu.Style = (Style)Application.Current.FindResource(CallerCheck.GetString(1061143645));
            contextMenu.Items.Clear();

            string[] sortKeys =
            {
                DisplayStrings.CaptionKey, DisplayStrings.NoticeKey, DisplayStrings.ErrorKey,
                DisplayStrings.WarningKey, DisplayStrings.InfoKey, DisplayStrings.PromptKey
            };
            foreach (string sortKey in sortKeys)
            {
                MenuItem menuItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(sortKey), new RoutedEventHandler(OnSortItemClick), null, null, true);
                AppUtilities.ApplyIconForHeader(menuItem, GetViewModel().SortBookByTitle);
                contextMenu.Items.Add(menuItem);
            }

            contextMenu.PlacementTarget = sender as Button;
            contextMenu.IsOpen = true;
        }

        private void OnSortItemClick(object sender, RoutedEventArgs e)
        {
            string header = ((MenuItem)sender).Header as string;
            // ChangeSortAsync is not awaited, so RefreshLabels runs before the sort can finish.
            GetViewModel().ChangeSortAsync(StringExtensions.TranslateBack(header));
            RefreshLabels();
        }

        private void OnShelfModeMenuClick(object sender, RoutedEventArgs e)
        {
            contextMenu.Style = (Style)Application.Current.FindResource(CallerCheck.GetString(1061143645));
            contextMenu.Items.Clear();

            // Three fixed shelf modes. Each item is given the current ShelfModeTitle for
            // ApplyIconForHeader.
            MenuItem allShelfItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(KnownValues.PrimaryValue), new RoutedEventHandler(OnShelfModeItemClick), null, null, true);
            MenuItem secondShelfItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(KnownValues.SecondaryValue), new RoutedEventHandler(OnShelfModeItemClick), null, null, true);
            MenuItem thirdShelfItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(KnownValues.TertiaryValue), new RoutedEventHandler(OnShelfModeItemClick), null, null, true);
            AppUtilities.ApplyIconForHeader(allShelfItem, GetViewModel().ShelfModeTitle);
            AppUtilities.ApplyIconForHeader(secondShelfItem, GetViewModel().ShelfModeTitle);
            AppUtilities.ApplyIconForHeader(thirdShelfItem, GetViewModel().ShelfModeTitle);

            contextMenu.Items.Add(allShelfItem);
            contextMenu.Items.Add(secondShelfItem);
            contextMenu.Items.Add(thirdShelfItem);

            contextMenu.PlacementTarget = sender as Button;
            contextMenu.IsOpen = true;
        }

        private void OnShelfModeItemClick(object sender, RoutedEventArgs e)
        {
            string header = ((MenuItem)sender).Header as string;
            GetViewModel().ChangeShelfMode(StringExtensions.TranslateBack(header));
            // After the mode change, OnBackClick clears the search and series list and resets the
            // count and title.
            OnBackClick(null, null);
        }

        private void OnManageClick(object sender, RoutedEventArgs e)
        {
            // Manage mode ends through OnSyncClick, which RefreshLabels calls, through the
            // selection delete and remove handlers, and through OnDownloadSelectedClick.
            GetViewModel().SetManageMode(true);
        }

        private void OnSelectionMenuClick(object sender, RoutedEventArgs e)
        {
            // Each top-level entry carries the selected list as its DataContext. Submenu entries
            // carry a collection id instead.
            List<BookShelfItem> selectedItems = GetViewModel().GetSelectedItems();

            MenuItem moveItem = MenuItemFactory.CreateMenuItem(string.Concat(StringExtensions.Translate(CallerCheck.GetString(1061141231)), CallerCheck.GetString(1061128087), StringExtensions.Translate(CallerCheck.GetString(1061141042))), new RoutedEventHandler(OnMoveClick), selectedItems, null, true);
            MenuItem resetItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061134524)), new RoutedEventHandler(OnResetProgressClick), selectedItems, null, true);
            MenuItem markItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061099682)), new RoutedEventHandler(OnSelectionDeleteClick), selectedItems, null, true);
            MenuItem unmarkItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061099718)), new RoutedEventHandler(OnSelectionRemoveClick), selectedItems, null, true);
            MenuItem removeFromAllItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061141837)), new RoutedEventHandler(viewModel.OnRemoveFromAllCollectionsClick), selectedItems, null, true);
            MenuItem removeSelectedItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061141868)), new RoutedEventHandler(viewModel.OnRemoveSelectedClick), selectedItems, null, true);
            MenuItem moveToItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061141009)), null, selectedItems, null, true);
            MenuItem removeFromItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061134914)), null, selectedItems, null, true);

            collectionStore.GetUserCollections();
            foreach (CollectionDBTable collection in collectionStore.GetUserCollections())
            {
                bool isOtherCollection = GetViewModel().CurrentCollectionID != collection.collection_id;
                // The last argument is false only for the collection currently shown. Move and
                // remove entries share the same flag.
                moveToItem.Items.Add(MenuItemFactory.CreateMenuItem(collection.collection_name, new RoutedEventHandler(viewModel.OnMoveItemClick), collection.collection_id, null, isOtherCollection));
                removeFromItem.Items.Add(MenuItemFactory.CreateMenuItem(collection.collection_name, new RoutedEventHandler(viewModel.OnRemoveItemClick), collection.collection_id, null, isOtherCollection));
            }

            contextMenu.Items.Clear();
            contextMenu.Items.Add(CreateSectionHeader(CallerCheck.GetString(1061101142)));
            contextMenu.Items.Add(markItem);
            contextMenu.Items.Add(unmarkItem);
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateSectionHeader(CallerCheck.GetString(1061101144)));
            contextMenu.Items.Add(moveItem);
            // Reset progress is offered only when at least one selected item has a downloaded
            // book.
            if (selectedItems.Any(IsItemDownloaded))
            {
                contextMenu.Items.Add(resetItem);
            }
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateSectionHeader(CallerCheck.GetString(1061101183)));
            // On the fixed collection loaded by the parameterless constructor, only move-to is
            // offered. Any other collection also gets the two remove actions and remove-from.
            if (viewModel.CurrentCollectionID == CallerCheck.GetString(1061127153))
            {
                contextMenu.Items.Add(moveToItem);
            }
            else
            {
                contextMenu.Items.Add(removeFromAllItem);
                contextMenu.Items.Add(removeSelectedItem);
                contextMenu.Items.Add(moveToItem);
                contextMenu.Items.Add(removeFromItem);
            }

            contextMenu.PlacementTarget = sender as Button;
            contextMenu.IsOpen = true;
        }

        private void OnSelectAllClick(object sender, RoutedEventArgs e)
        {
            GetViewModel().ToggleSelectAll();
        }

        private async void OnSelectionDeleteClick(object sender, RoutedEventArgs e)
        {
            List<BookShelfItem> items = ((MenuItem)sender).DataContext as List<BookShelfItem>;
            // Manage mode ends after RemoveItemsAsync returns, including on its early returns for
            // a null list, no connection or no matching books.
            await RemoveItemsAsync(items, true);
            GetViewModel().SetManageMode(false);
        }

        private async void OnSelectionRemoveClick(object sender, RoutedEventArgs e)
        {
            List<BookShelfItem> items = ((MenuItem)sender).DataContext as List<BookShelfItem>;
            await RemoveItemsAsync(items, false);
            GetViewModel().SetManageMode(false);
        }

        public void OnSyncClick(object sender, RoutedEventArgs e)
        {
            // Only leaves manage mode. RefreshLabels calls it with null arguments.
            GetViewModel().SetManageMode(false);
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            // The search is cleared only when the box has text, so ClearSearch is not called
            // needlessly.
            if (!string.IsNullOrEmpty(SearchBox.Text))
            {
                SearchBox.Text = string.Empty;
                GetViewModel().ClearSearch();
            }

            RefreshLabels();
            if (viewModel.SeriesItems != null)
            {
                GetViewModel().SeriesItems.Clear();
            }
            // The shown count is reset to the full BookList size, since the search and series list
            // were just cleared.
            viewModel.ShownCount = viewModel.BookList.Count;
            GetViewModel().UpdateTitleHeader((string)null);
        }

        /// <summary>
        /// Without a connection nothing is queued. The folder is the encoded database path, a
        /// separator key, the user name and the separator again. Only the archive format uses
        /// BookArchiveHandler, and any other type, including FileType values outside the two
        /// formats, uses BookPageLoader.
        /// </summary>
        private void DownloadBook(Book book, string fileType, bool queueFirst)
        {
            if (!ConnectionChecker.IsConnected())
            {
                ShowMessageDialog(CallerCheck.GetString(1061100951), CallerCheck.GetString(1061100037));
                return;
            }

            string downloadFolder = string.Concat(AppPaths.GetEncodedDatabasePath(), CallerCheck.GetString(1061127968), asyncOperations.GetCurrentUser().UserName, CallerCheck.GetString(1061127968));
            IEventSource downloadJob;
            if (CallerCheck.GetString(1061145003).Equals(fileType))
            {
                downloadJob = new BookArchiveHandler(book.BookID, bookRepository, downloadFolder);
            }
            else
            {
                downloadJob = new BookPageLoader(book.BookID, bookRepository, downloadFolder);
            }

            if (GetViewModel().BookSelectionMap.ContainsKey(book.BookID))
            {
                GetViewModel().BookSelectionMap.Remove(book.BookID);
            }

            // The state is set to STARTING before the job is queued, so the item shows a pending
            // download right away. queueFirst is passed to the scheduler unchanged.
            book.DownloadState = ReadingState.STARTING;
            downloadScheduler.EnqueueTask(downloadJob, queueFirst);
        }

        private void OnTaskProgress(TaskScheduler2 scheduler, IEventSource source)
        {
            // Only the first active item whose first book matches is updated. Books after the
            // first in a series item are never matched here.
            foreach (BookShelfItem item in viewModel.GetActiveItems())
            {
                Book book = item.Books.FirstOrDefault();
                if (book.BookID == source.Id)
                {
                    // Progress is treated as a fraction: 0.42 becomes DownloadPercent 42.
                    book.DownloadPercent = source.Progress * 100f;
                    book.DownloadState = ReadingState.RUNNING;
                    return;
                }
            }
        }

        private void OnTaskCompleted(TaskScheduler2 scheduler, IEventSource source)
        {
            foreach (BookShelfItem item in viewModel.GetActiveItems())
            {
                Book book = item.Books.FirstOrDefault();
                if (book.BookID == source.Id)
                {
                    book.DownloadState = ReadingState.COMPLETED;
                    item.IsBookDownloadFinish = true;
                    // An existing selection entry is set to true, and a missing one is not added.
                    // DownloadBook removes the entry when it queues.
                    if (GetViewModel().BookSelectionMap.ContainsKey(book.BookID))
                    {
                        GetViewModel().BookSelectionMap[book.BookID] = true;
                    }
                    return;
                }
            }
        }

        private void OnTaskStarted(TaskScheduler2 scheduler, IEventSource source)
        {
            foreach (BookShelfItem item in viewModel.GetActiveItems())
            {
                Book book = item.Books.FirstOrDefault();
                if (book.BookID == source.Id)
                {
                    // Only a CANCELED book goes back to STARTING. Other states stay as they are,
                    // so a running percentage is kept.
                    if (book.DownloadState == ReadingState.CANCELED)
                    {
                        book.DownloadState = ReadingState.STARTING;
                    }
                    return;
                }
            }
        }

        private void OnTaskRequeued(TaskScheduler2 scheduler, IEventSource source)
        {
            foreach (BookShelfItem item in viewModel.GetActiveItems())
            {
                Book book = item.Books.FirstOrDefault();
                if (book.BookID == source.Id)
                {
                    book.DownloadState = ReadingState.STARTING;
                    return;
                }
            }
        }

        private void OnTaskStopped(TaskScheduler2 scheduler, IEventSource source)
        {
            foreach (BookShelfItem item in viewModel.GetActiveItems())
            {
                Book book = item.Books.FirstOrDefault();
                if (book.BookID == source.Id)
                {
                    // The percent resets to 0 along with CANCELED, so a restart shows progress
                    // from zero.
                    book.DownloadPercent = 0d;
                    book.DownloadState = ReadingState.CANCELED;
                    return;
                }
            }
        }

        public void ReloadCollection()
        {
            // OnBackClick runs first. Then the series list's DataContext is detached while
            // watching stops and covers are released, and it is reattached before watching starts
            // again.
            OnBackClick(null, null);
            SeriesListControl.DataContext = null;
            viewModel.StopWatching();
            viewModel.ReleaseBookCovers();
            SeriesListControl.DataContext = GetViewModel();
            viewModel.StartWatching();
        }

        private void OnReadButtonClick(object sender, RoutedEventArgs e)
        {
            BookShelfItem item = ((Button)sender).DataContext as BookShelfItem;
            if (item != null)
            {
                // Passes downloadDirectly true, so a book that is not downloaded is queued at once
                // instead of opening a DownloadPage.
                OpenOrDownloadBook(item.Books.FirstOrDefault(), true);
            }
        }

        private void OnCancelDownloadClick(object sender, RoutedEventArgs e)
        {
            BookShelfItem item = ((Button)sender).DataContext as BookShelfItem;
            // Removes the scheduler task keyed by the first book's id. The item's state changes
            // only if the scheduler raises one of the registered events.
            downloadScheduler.RemoveTask(item.Books.FirstOrDefault().BookID);
        }

        private void OnSearchBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hidden on the press. OnPageMouseDown restores it when the page is clicked with the
            // box empty.
            SearchPlaceholder.Visibility = Visibility.Hidden;
        }

        private void OnMoreButtonClick(object sender, RoutedEventArgs e)
        {
            if (!GetViewModel().IsManageBook)
            {
                Button button = (Button)sender;
                // The menu is anchored at the bottom centre of the button. A 40 by 30 button gives
                // local point (20, 30) before conversion to screen coordinates.
                Point position = GetScreenPoint(button, new Point(button.ActualWidth / 2, button.ActualHeight));
                ShowActionMenu(button.DataContext as BookShelfItem, position);
            }
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            double mouseDelta = e.Delta;
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // The delta is scaled by 0.6 and subtracted. A standard notch of +120 moves the offset
            // up by 72, and -120 moves it down by 72.
            double newScrollOffset = scrollViewer.VerticalOffset - (mouseDelta * 0.6);
            scrollViewer.ScrollToVerticalOffset(newScrollOffset);
            // Marking the event handled stops the ScrollViewer's own wheel scrolling, so only the
            // scaled offset applies.
            e.Handled = true;
        }

        private void OnOverlayMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((MainWindow2)Application.Current.MainWindow).OnOverlayMouseDown(sender, e);
        }

        private void OnDownloadSelectedClick(object sender, RoutedEventArgs e)
        {
            if (!ConnectionChecker.IsConnected())
            {
                ShowMessageDialog(CallerCheck.GetString(1061100951), CallerCheck.GetString(1061100037));
                return;
            }

            string archiveFormat = CallerCheck.GetString(1061145003);
            string pageFormat = CallerCheck.GetString(1061145167);

            List<BookShelfItem> selectedItems = GetViewModel().GetSelectedItems();
            // Manage mode ends before the loop, using the list captured just before. Unlike the
            // single-item paths, every book of every selected item is processed.
            GetViewModel().SetManageMode(false);

            // The user is asked at most once per run while an answer is held. Yes chooses archive
            // and No chooses page format. Any other result leaves chosenFormat null, so that book
            // is skipped and the question comes again for the next such book.
            string chosenFormat = null;
            int queuedCount = 0;
            int skippedCount = 0;
            foreach (BookShelfItem item in selectedItems)
            {
                foreach (Book book in item.Books)
                {
                    string fileType = null;
                    if (book.isUseAlter == -1 && book.AlterIsAvailable)
                    {
                        int preferredFormat = asyncOperations.GetCurrentUser().PreferredReadingFormat;
                        if (preferredFormat == 1)
                        {
                            fileType = pageFormat;
                        }
                        else if (preferredFormat == 2)
                        {
                            fileType = archiveFormat;
                        }
                        else
                        {
                            if (chosenFormat == null)
                            {
                                switch (CustomMessageBox.ShowYesNo(CallerCheck.GetString(1061100982), string.Empty, CallerCheck.GetString(1061099670), CallerCheck.GetString(1061099872)))
                                {
                                    case MessageBoxResult.Yes:
                                        chosenFormat = archiveFormat;
                                        break;
                                    case MessageBoxResult.No:
                                        chosenFormat = pageFormat;
                                        break;
                                }
                            }
                            fileType = chosenFormat;
                        }
                    }
                    else if (book.isUseAlter == 1)
                    {
                        fileType = book.AlterFileType.Equals(archiveFormat) ? archiveFormat : pageFormat;
                    }
                    else
                    {
                        fileType = book.FileType;
                    }

                    // A null fileType counts neither as queued nor as skipped.
                    if (fileType != null)
                    {
                        if (IsAlreadyDownloaded(book, fileType))
                        {
                            skippedCount++;
                        }
                        else
                        {
                            DownloadBook(book, fileType, false);
                            queuedCount++;
                        }
                    }
                }
            }

            // The message appears only when nothing was queued and something was skipped. For
            // example, three books all downloaded give queued 0 and skipped 3, while two queued
            // and one skipped show nothing.
            if (queuedCount == 0 && skippedCount > 0)
            {
                ShowMessageDialog(StringExtensions.Translate(CallerCheck.GetString(1061136190)), StringExtensions.Translate(CallerCheck.GetString(1061100847)));
            }
        }

        /// <summary>
        /// Types other than the two formats always return false, so such books are always queued.
        /// Because of the short-circuit &amp;&amp;, SaveBook runs only when the pack is complete,
        /// with the alternate-type match flag.
        /// </summary>
        private bool IsAlreadyDownloaded(Book book, string fileType)
        {
            if (fileType != CallerCheck.GetString(1061145003) && fileType != CallerCheck.GetString(1061145167))
            {
                return false;
            }
            return ReadingProgress.IsBookPackCompleteFor(book, fileType) && bookRepository.SaveBook(book, ReadingProgress.IsAlterFileTypeMatch(book, fileType));
        }

        /// <summary>
        /// Mark finished (deleteFiles) takes the books that can be marked and are not yet; unmark
        /// takes the finished ones.
        /// </summary>
        private bool MatchesRemoveMode(Book book, bool deleteFiles)
        {
            // For example, CanMarkAsFinished true with IsFinished 0 is taken for marking.
            // IsFinished 1 is taken for unmarking whatever CanMarkAsFinished holds.
            return deleteFiles ? CanChangeFinishedState(book) && book.IsFinished != 1 : book.IsFinished == 1;
        }

        private bool CanChangeFinishedState(Book book)
        {
            return book.CanMarkAsFinished;
        }

        private bool IsItemDownloaded(BookShelfItem item)
        {
            // True when any book in the item is downloaded, not only the first.
            return item.Books.Any(ReadingProgress.IsBookDownloaded);
        }

        private void ShowMessageDialog(string title, string message)
        {
            // Shown modally with a fixed width of 280, owned by the window that holds this page.
            MessageDialog dialog = new MessageDialog(title, message);
            dialog.SetWidth(280);
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
        }

        private MenuItem CreateSectionHeader(string key)
        {
            // Gets false as the last argument and is made non-focusable, so it acts as a label.
            // The brush comes from a resource key, with gray when the key is not found, and
            // opacity 0.55 dims it.
            MenuItem item = MenuItemFactory.CreateMenuItem(null, null, null, null, false);
            item.Header = new TextBlock
            {
                Text = StringExtensions.Translate(key),
                FontSize = 11d,
                Foreground = (Brush)(TryFindResource(CallerCheck.GetString(1061142934)) ?? Brushes.Gray),
                Opacity = 0.55
            };
            item.Focusable = false;
            return item;
        }
    }
}
