/*
 * Hosts a side menu and a content frame, and swaps lazily created child pages into the frame as
 * menu items are chosen. The constructor builds the view model, which also puts the bookshelf page
 * on screen. It then sets process-wide network options, shows any pending message from the
 * collection store, starts a background page count and notifies the update service. Loading the
 * page and re-activating the main window refresh the bookshelf and the collection selection.
 * Messages from the confirmation window, the settings page and the collection page all come back
 * through OnMessageReceived. Cached pages reload only when a dirty or auto-sync flag in the
 * repository or collection store says so.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    /// <summary>
    /// MainPage.xaml の相互作用ロジック
    /// </summary>
    public sealed partial class MainPage : Page
    {
        #region Member field

        /// <summary>
        /// A second BookshelfPage built for one collection id; it stays null until ShowCollection
        /// runs, and SelectCollection does nothing while it is null.
        /// </summary>
        private BookshelfPage collectionPage;
        private BookListPage bookListPage;
        private BrowserPage browserPage;
        private WebViewPage3 webViewPage;
        /// <summary>
        /// Set synchronously during construction by ShowBookshelf, so the other Show methods and
        /// message branches can call into it without a null check.
        /// </summary>
        private BookshelfPage bookshelfPage;

        private BookStoreViewModel viewModel;

        /// <summary>
        /// These services are fetched in field initializers, which run before the constructor body,
        /// so they are ready before InitializeComponent.
        /// </summary>
        private IAsyncOperations hostProvider = ServiceRegistry.GetHostProvider();
        private IBookRepository bookRepository = ServiceRegistry.GetAccountProvider();
        private ICollectionStore collectionStore = ServiceRegistry.GetNetworkClient();
        private IPageCounter pageCounter = ServiceRegistry.GetPrintService();
        private IEventSubscriber updateService = ServiceRegistry.GetUpdateService();

        #endregion Member field

        #region Constructor

        /// <summary>
        /// InitializeViewModel must come before UpdateNotificationCount, which writes the count
        /// into the view model.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();

            InitializeViewModel(); // ViewModelの初期化

            ConfigureSecurityProtocol();

            ShowPendingMessage();

            // Not awaited: the count is written to the view model after the constructor has
            // returned.
            UpdateNotificationCount();

            updateService.NotifyAsync(false);
        }

        #endregion Constructor

        #region UI Binding

        private BookStoreViewModel GetViewModel()
        {
            return viewModel;
        }

        private void SetViewModel(BookStoreViewModel fscPageModel)
        {
            // Passing the same instance is a no-op; a new instance replaces DataContext so every
            // binding rereads it.
            if (viewModel == fscPageModel) return;

            viewModel = fscPageModel;
            DataContext = viewModel;
        }

        #endregion UI Binding

        #region ViewModel

        private void InitializeViewModel()
        {
            // Each call creates a fresh view model, so menu and selection state is rebuilt from
            // scratch, then the bookshelf is shown.
            SetViewModel(new BookStoreViewModel());

            ShowBookshelf();
        }

        #endregion ViewModel

        #region Window Activated/Deactivated/Window Closed

        /// <summary>
        /// The theme set here is reverted in OnUnloaded, and the Activated handler is removed there
        /// too, so repeated navigation does not stack handlers.
        /// </summary>
        private void OnLoaded(object s, RoutedEventArgs e)
        {
            ((MainWindow2)Application.Current.MainWindow).SetTheme(TextColorScheme.BLACK);
            System.Windows.Application.Current.MainWindow.Activated += OnMainWindowActivated;
            RefreshBookshelf();
        }

        private async void RefreshBookshelf()
        {
            // Runs only when the bookshelf exists and the repository is in offline mode; clearing
            // that mode first means a later load skips this block.
            if (bookshelfPage == null || !bookRepository.IsOfflineMode())
                return;

            bookRepository.SetOfflineMode(false);
            // Taken before the refresh and reused for both loading-state calls, so both reflect
            // the pre-refresh book count.
            bool isEmpty = bookRepository.GetBooks().Count == 0;
            bookshelfPage.UpdateLoadingState(true, isEmpty);

            try
            {
                // The inner finally clears the loading state even if the refresh throws; any
                // exception then skips the remaining steps and stops at this method's catch.
                try
                {
                    await bookshelfPage.RefreshCollectionAsync(false);
                }
                finally
                {
                    bookshelfPage.UpdateLoadingState(false, isEmpty);
                }

                ShowPendingMessage();
                // A true result means menu visibility changed, so the menu items and the
                // notification count are redrawn.
                if (GetViewModel().ApplyStoreVisibility())
                {
                    MenuItemsControl.Items.Refresh();
                    UpdateNotificationCount();
                }
                updateService.RefreshIfDueAsync();
                RefreshCollectionSelection();
                await bookRepository.SyncAllAsync();
            }
            catch (Exception)
            {
            }
        }

        private void OnUnloaded(object s, RoutedEventArgs e)
        {
            ((MainWindow2)Application.Current.MainWindow).SetTheme(TextColorScheme.WHITE);
            System.Windows.Application.Current.MainWindow.Activated -= OnMainWindowActivated;
        }

        /// <summary>
        /// RefreshIfDueAsync runs on every activation, even before the bookshelf exists; the 1.5
        /// second wait comes before asking the bookshelf whether a refresh is possible.
        /// </summary>
        private async void OnMainWindowActivated(object a, EventArgs e)
        {
            updateService.RefreshIfDueAsync();
            if (bookshelfPage == null)
                return;

            await Task.Delay(1500);
            if (await bookshelfPage.CanRefreshAsync())
            {
                ShowPendingMessage();
                RefreshCollectionSelection();
            }
        }

        #endregion Window Activated/Deactivated/Window Closed

        /// <summary>
        /// Both settings are static on ServicePointManager, so they apply to later connections made
        /// through it anywhere in the process, not just this page.
        /// </summary>
        private void ConfigureSecurityProtocol()
        {
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        }

        private void ShowPendingMessage()
        {
            // GetPendingMessage is called twice; the window shows the second result, non-modal and
            // topmost, and routes its messages into OnMessageReceived.
            if (collectionStore.GetPendingMessage() != null)
            {
                ConfirmationWindow confirmationWindow = new ConfirmationWindow(collectionStore.GetPendingMessage()) { Topmost = true };
                confirmationWindow.MessageBus += OnMessageReceived;
                confirmationWindow.Show();
            }
        }

        #region Event handler

        /// <summary>
        /// The sender must be a Canvas whose DataContext is a FilterGroupItem. Navigation happens
        /// only if SelectMenuItem returns true. If no title matches, just the menu is redrawn.
        /// </summary>
        private void OnMenuItemMouseLeftButtonDown(object a, System.Windows.Input.MouseButtonEventArgs e)
        {
            FilterGroupItem menuItem = ((Canvas)a).DataContext as FilterGroupItem;

            if (viewModel.SelectMenuItem(menuItem))
            {
                MenuItemsControl.Items.Refresh();
                // Titles are compared to translated strings; the last test uses Contains, so any
                // title that includes that text opens the web view.
                if (menuItem.Title.Equals(StringExtensions.Translate(CallerCheck.GetString(1061140887))))
                {
                    ShowBookshelf();
                }
                else if (menuItem.Title.Equals(StringExtensions.Translate(CallerCheck.GetString(1061135173))))
                {
                    ShowCollection();
                }
                else if (menuItem.Title.Equals(StringExtensions.Translate(CallerCheck.GetString(1061141042))))
                {
                    ShowBookList();
                }
                else if (menuItem.Title.Equals(StringExtensions.Translate(CallerCheck.GetString(1061140911))))
                {
                    ShowBrowser();
                }
                else if (menuItem.Title.Contains(StringExtensions.Translate(CallerCheck.GetString(1061140761))))
                {
                    ShowWebView();
                }
            }
        }

        private async void OnFeedbackClick(object s, RoutedEventArgs e)
        {
            // UseShellExecute lets the shell open the URL in the default handler.
            Process.Start(new ProcessStartInfo(await hostProvider.GetFeedbackUrlAsync()) { UseShellExecute = true });
        }

        private void OnCreateClick(object s, RoutedEventArgs e)
        {
            SettingsPage settingsPage = new SettingsPage();
            // Settings changes come back as key strings through the same dispatcher as the other
            // pages.
            settingsPage.BackRequested += OnMessageReceived;
            NavigationService.Navigate(settingsPage);
        }

        /// <summary>
        /// Dispatches on the received string in the order shown; strings matching no key are
        /// ignored.
        /// </summary>
        private async void OnMessageReceived(string s)
        {
            if (s.Equals(KeyNames.SecondaryKey))
            {
                await bookshelfPage.RefreshCollectionAsync(true);
                ShowPendingMessage();
                RefreshCollectionSelection();
            }
            else if (s.Equals(KeyNames.TertiaryKey))
            {
                // Rebuilding the view model also reshows the bookshelf, before book 0 is synced
                // and the collection reloaded.
                InitializeViewModel();
                await bookRepository.SyncBookAsync(0);
                bookshelfPage.LoadCollection(CallerCheck.GetString(1061127153));
            }
            else if (s.Equals(KeyNames.QuinaryKey))
            {
                // Same steps as the previous branch, plus reapplying localized text to the book
                // list if it has been created.
                InitializeViewModel();
                await bookRepository.SyncBookAsync(0);
                bookshelfPage.LoadCollection(CallerCheck.GetString(1061127153));
                if (bookListPage != null)
                {
                    bookListPage.ApplyLocalizedText();
                }
            }
            else if (s.Equals(KeyNames.QuaternaryKey))
            {
                bookshelfPage.ReloadCollection();
            }
            else if (s.Equals(KeyNames.SenaryKey))
            {
                viewModel.LoadUserInfo();
            }
            else if (s.Equals(ServiceEndpoints.SecondaryEndpoint))
            {
                viewModel.ReloadCollections();
            }
        }

        /// <summary>
        /// The id is saved before ReloadCollections so the same collection can be selected again
        /// afterwards.
        /// </summary>
        private void RefreshCollectionSelection()
        {
            string tempcollectionID = GetViewModel().SelectedCollectionId;
            GetViewModel().ReloadCollections();
            SelectCollection(tempcollectionID);
        }

        private void OnCollectionItemPreviewMouseLeftButtonDown(object a, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Ignored in edit mode, where a press on a collection starts a drag instead.
            if (!viewModel.IsEditing)
            {
                SelectCollection(((a as ListViewItem).DataContext as CollectionItemViewModel).Collection.CollectionID);
            }
        }

        /// <summary>
        /// Entry 1 of viewModel.Items holds the collection menu, also used by the drag, drop and
        /// hover handlers. Only items whose id equals collectionID are selected and loaded. If none
        /// match, all are deselected and SelectedCollectionId keeps its old value.
        /// </summary>
        private void SelectCollection(string collectionID)
        {
            // 「コレクションID指定でFilterCollectionMenuの選択状態をTrueにし他をFalseにする」メソッド
            if (collectionPage != null)
            {
                foreach (CollectionItemViewModel menuItem in viewModel.Items[1].FilterCollectionMenu)
                {
                    if (collectionID == menuItem.Collection.CollectionID)
                    {
                        menuItem.Selected = true;
                        GetViewModel().SelectedCollectionId = menuItem.Collection.CollectionID;
                        collectionPage.LoadCollection(menuItem.Collection.CollectionID);
                    }
                    else
                    {
                        menuItem.Selected = false;
                    }
                }
            }
        }

        private void OnEditClick(object a, System.Windows.RoutedEventArgs e)
        {
            viewModel.ToggleEditMode();
        }

        private void OnNewCollectionClick(object a, System.Windows.RoutedEventArgs e)
        {
            // The dialog is owned by this page's window; AddCollectionAsync is started only on OK
            // and is not awaited.
            PasswordPromptWindow textInputDialog = new PasswordPromptWindow(StringExtensions.Translate(CallerCheck.GetString(1061134785)), StringExtensions.Translate(CallerCheck.GetString(1061135551)), Window.GetWindow(this));

            if (textInputDialog.ShowDialog() == true)
            {
                GetViewModel().AddCollectionAsync(textInputDialog.GetText());
            }
        }

        private async void OnAddCollectionClick(object s, RoutedEventArgs e)
        {
            if (!(((Button)s).DataContext is CollectionItemViewModel t))
                return;

            GetViewModel().SetCollectionFilter(t.Collection.CollectionID);

            // Marks the bookshelf dirty so the next ShowBookshelf reloads it.
            bookRepository.SetBookshelfDirty(true);
            collectionPage?.LoadCollection(GetViewModel().SelectedCollectionId);
        }

        private void OnCollectionButtonDrop(object a, System.Windows.DragEventArgs e)
        {
            if (viewModel.IsEditing)
            {
                // Reordering runs only in edit mode and only when the payload is the
                // CollectionItemViewModel supplied by DoDragDrop.
                if ((e.Data.GetData(typeof(CollectionItemViewModel)) as CollectionItemViewModel) is CollectionItemViewModel sourceItem)
                {
                    var targetButtonElement = a as Button;

                    if ((targetButtonElement.DataContext as CollectionItemViewModel) is CollectionItemViewModel targetItem)
                    {
                        int sourceItemIndex = viewModel.Items[1].FilterCollectionMenu.IndexOf(sourceItem);
                        int targetItemIndex = viewModel.Items[1].FilterCollectionMenu.IndexOf(targetItem);

                        // Moving down inserts after the target, then removes the old slot. With
                        // [A,B,C,D,E], dragging B (1) onto D (3) inserts at 4 to give
                        // [A,B,C,D,B,E], and removing at 1 gives [A,C,D,B,E].
                        if (sourceItemIndex < targetItemIndex)
                        {
                            viewModel.Items[1].FilterCollectionMenu.Insert(targetItemIndex + 1, sourceItem);
                            viewModel.Items[1].FilterCollectionMenu.RemoveAt(sourceItemIndex);
                        }
                        else
                        {
                            // Moving up inserts first, which shifts the source one place right.
                            // Dragging D (3) onto B (1) inserts at 1 to give [A,D,B,C,D,E], and
                            // removing at 4 gives [A,D,B,C,E]. Dropping an item on itself inserts
                            // and removes the same copy, so the order is unchanged.
                            int removeIndex = sourceItemIndex + 1;

                            if (viewModel.Items[1].FilterCollectionMenu.Count + 1 > removeIndex)
                            {
                                viewModel.Items[1].FilterCollectionMenu.Insert(targetItemIndex, sourceItem);
                                viewModel.Items[1].FilterCollectionMenu.RemoveAt(removeIndex);
                            }
                        }

                        // The new order is saved without awaiting, then the menu is redrawn.
                        collectionStore.SaveItemsAsync(viewModel.Items[1].FilterCollectionMenu);
                        MenuItemsControl.Items.Refresh();
                    }
                }
            }
        }

        // Drag開始
        private void OnCollectionButtonPreviewMouseLeftButtonDown(object a, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DoDragDrop runs until the drop completes; the button's DataContext becomes the
            // payload read in OnCollectionButtonDrop.
            if (viewModel.IsEditing && a is System.Windows.Controls.Button)
            {
                Button source = a as Button;

                DragDrop.DoDragDrop(source, source.DataContext, System.Windows.DragDropEffects.Move);
            }
        }

        private void OnCollectionNameKeyDown(object a, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Moving focus away from the text box raises its LostFocus, which saves the name.
                MenuItemsControl.Focus();
            }
        }

        private void OnCollectionNameLostFocus(object a, RoutedEventArgs e)
        {
            TextBox textbox = (TextBox)a;

            CollectionItemViewModel f = textbox.DataContext as CollectionItemViewModel;

            string filterCollectionName = textbox.Text;

            // Saves on every focus loss, whether or not the text changed.
            collectionStore.RenameCollection(f.Collection.CollectionID, filterCollectionName);
        }

        private void OnMenuMouseEnter(object s, System.Windows.Input.MouseEventArgs e) => GetViewModel().Items[1].IsMouseOver = true;

        private void OnMenuMouseLeave(object s, System.Windows.Input.MouseEventArgs e)
        {
            // While editing, leaving the menu keeps IsMouseOver true.
            if (GetViewModel().IsEditing) GetViewModel().Items[1].IsMouseOver = true;
            else GetViewModel().Items[1].IsMouseOver = false;
        }

        private void OnThumbnailImageFailed(object e, System.Windows.ExceptionRoutedEventArgs f)
        {
            // Falls back to a fixed thumbnail string when the bound image fails to load.
            viewModel.Thumbnail = CallerCheck.GetString(1061098787);
        }

        private void OnOverlayMouseDown(object a, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((MainWindow2)Application.Current.MainWindow).OnOverlayMouseDown(a, e);
        }

        #endregion Event handler

        #region Notification

        private async void UpdateNotificationCount()
        {
            // CountPages blocks on Result, so it runs on a thread-pool thread; the await resumes
            // on the UI thread before touching the view model.
            int count = await Task.Run<int>(CountPages);
            GetViewModel().SetNotificationCount(count);
        }

        private int CountPages()
        {
            return pageCounter.CountPagesAsync().Result;
        }

        #endregion Notification

        #region Navigation Frame

        private async void ShowBookshelf()
        {
            // The first call assigns the page before any await, so the field is set synchronously.
            // Later calls refresh only when the dirty flag is set, and clear the flag first.
            if ((bookshelfPage ?? null) == null)
            {
                bookshelfPage = new BookshelfPage();
                bookshelfPage.OnDownloadProgressChanged();
            }
            else if (bookRepository.IsBookshelfDirty())
            {
                bookRepository.SetBookshelfDirty(false);
                await bookshelfPage.RefreshCollectionAsync(true);
            }
            ContentFrame.Content = bookshelfPage;
        }

        private void ShowCollection()
        {
            if ((collectionPage ?? null) == null)
            {
                // Created for the currently selected collection; its messages feed
                // OnMessageReceived.
                collectionPage = new BookshelfPage(GetViewModel().SelectedCollectionId);
                collectionPage.MessageHandler += OnMessageReceived;
            }
            else if (collectionStore.IsDirty())
            {
                collectionStore.SetDirty(false);
                RefreshCollectionSelection();

                collectionPage.LoadCollection(GetViewModel().SelectedCollectionId);
            }
            // Each non-bookshelf view triggers the bookshelf's sync handler before switching the
            // frame.
            bookshelfPage.OnSyncClick(null, null);
            ContentFrame.Content = collectionPage;
        }

        private void ShowBookList()
        {
            if ((bookListPage ?? null) == null)
            {
                bookListPage = new BookListPage();
            }
            else if (bookRepository.IsAutoSync())
            {
                bookRepository.SetAutoSync(false);
                bookListPage.ReloadBooks();
            }

            bookshelfPage.OnSyncClick(null, null);
            ContentFrame.Content = bookListPage;
        }

        private void ShowBrowser()
        {
            if ((browserPage ?? null) == null)
            {
                browserPage = new BrowserPage();
            }

            // The constructor notifies with false; opening the browser notifies with true.
            updateService.NotifyAsync(true);
            bookshelfPage.OnSyncClick(null, null);
            ContentFrame.Content = browserPage;
        }

        private void ShowWebView()
        {
            if ((webViewPage ?? null) == null)
            {
                webViewPage = new WebViewPage3();
            }
            bookshelfPage.OnSyncClick(null, null);
            ContentFrame.Content = webViewPage;
            // Opening the web view resets the notification count to zero.
            GetViewModel().SetNotificationCount(0);
        }

        #endregion Navigation Frame
    }
}
