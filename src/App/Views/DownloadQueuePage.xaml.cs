/*
 * Runs the download queue page over a DownloadQueueViewModel that the page creates, sets as its
 * DataContext, starts on Loaded and stops on Unloaded. One context menu serves both the page-level
 * more button and each row's button; it is rebuilt on every open, and row entries carry their item
 * as DataContext for the click handlers. Network events and explicit checks keep IsNoInternet
 * current. Queued rows can be dragged to a new place: a press captures the mouse, a move past the
 * drag distance starts the reorder, rows slide through render transforms, and the release commits
 * through ReorderItem.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Shapes;


namespace App.Views
{
    public sealed partial class DownloadQueuePage : System.Windows.Controls.Page
    {
        public DownloadQueuePage()
        {
            this.InitializeComponent();
            base.DataContext = this.viewModel;
            // FindResource throws when the style key is absent. The Opened and Closed handlers
            // toggle menuHost for the page-level menu.
            this.contextMenu.Style = (Style)base.FindResource(CallerCheck.GetString(1061105443));
            this.contextMenu.Opened += this.OnContextMenuOpened;
            this.contextMenu.Closed += this.OnContextMenuClosed;
        }
        /// <summary>
        /// Drag state: the element holding capture, the row's item and container, the press Y
        /// within itemsList, and the row height used to turn pixels into index steps. A non-null
        /// draggedItem means a press is in progress.
        /// </summary>
        private FrameworkElement dragHandle;

        private DownloadItemViewModel draggedItem;

        private FrameworkElement draggedContainer;

        private double dragStartY;

        private double itemHeight;

        /// <summary>
        /// dragIndex is the row's slot when the reorder began and targetIndex the slot it would
        /// drop into; minIndex through maxIndex bound where it may go.
        /// </summary>
        private int dragIndex;

        private int targetIndex;

        private int minIndex;

        private int maxIndex;

        /// <summary>
        /// Stays false between the press and the first move beyond the drag threshold, so a plain
        /// click never reorders.
        /// </summary>
        private bool isReorderActive;

        /// <summary>
        /// Time for neighbouring rows to slide into their new slots.
        /// </summary>
        private static readonly Duration ShiftDuration = new Duration(TimeSpan.FromMilliseconds(120.0));

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.viewModel.Start();
            this.viewModel.IsNoInternet = !ConnectionChecker.IsConnected();
            // Removing the handler before adding it keeps a single subscription when Loaded fires
            // more than once.
            NetworkChange.NetworkAvailabilityChanged -= this.OnNetworkAvailabilityChanged;
            NetworkChange.NetworkAvailabilityChanged += this.OnNetworkAvailabilityChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.viewModel.Stop();
            // The event is static, so a handler left attached would keep the page referenced after
            // it unloads.
            NetworkChange.NetworkAvailabilityChanged -= this.OnNetworkAvailabilityChanged;
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // NetworkChange raises this event off the UI thread, so the check is run through the
            // Dispatcher before it touches the view model.
            base.Dispatcher.BeginInvoke(new Action(this.UpdateConnectionState));
        }

        private void UpdateConnectionState()
        {
            this.viewModel.IsNoInternet = !ConnectionChecker.IsConnected();
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            // Does nothing when the page has no NavigationService or no history to go back to.
            bool flag = base.NavigationService != null && base.NavigationService.CanGoBack;
            if (flag)
            {
                base.NavigationService.GoBack();
            }
        }

        private void OnMoreClick(object sender, RoutedEventArgs e)
        {
            DownloadQueuePage.MoreMenuContext context = new DownloadQueuePage.MoreMenuContext();
            context.page = this;
            // The menu is shared with the row menus, so its items are rebuilt on each open.
            this.contextMenu.Items.Clear();
            bool hasFailed = this.viewModel.HasFailed;
            // The retry entry and its separator appear only while some item has failed.
            // Clear-finished is always present and is flagged as the last entry, so it gets the
            // other style.
            if (hasFailed)
            {
                this.contextMenu.Items.Add(this.CreateMenuItem(CallerCheck.GetString(1061105479), CallerCheck.GetString(1061105519), new RoutedEventHandler(this.OnRetryFailedClick), false, null));
                this.contextMenu.Items.Add(new Separator
                {
                    Style = (Style)base.FindResource(CallerCheck.GetString(1061105313))
                });
            }
            this.contextMenu.Items.Add(this.CreateMenuItem(CallerCheck.GetString(1061105345), CallerCheck.GetString(1061105386), new RoutedEventHandler(this.OnClearFinishedClick), true, null));
            // The placement callback lives on a context object made for this open, so the menu is
            // placed against the button that was clicked.
            context.button = (Button)sender;
            this.contextMenu.PlacementTarget = context.button;
            this.contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
            this.contextMenu.CustomPopupPlacementCallback = new System.Windows.Controls.Primitives.CustomPopupPlacementCallback(context.PlaceMenu);
            this.contextMenu.IsOpen = true;
        }

        private void OnClearFinishedClick(object sender, RoutedEventArgs e)
        {
            ConfirmDialog2 dialog = new ConfirmDialog2(StringExtensions.Translate(CallerCheck.GetString(1061105198)), StringExtensions.Translate(CallerCheck.GetString(1061105265)));
            dialog.SetButtonTexts(StringExtensions.Translate(CallerCheck.GetString(1061105026)), StringExtensions.Translate(CallerCheck.GetString(1061105117)));
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
            bool isConfirmed = dialog.IsConfirmed;
            if (isConfirmed)
            {
                // Clearing is followed by navigating back; OnBackClick never reads its arguments,
                // so nulls are accepted.
                this.viewModel.ClearFinishedItems();
                this.OnBackClick(null, null);
            }
        }

        private void OnRetryFailedClick(object sender, RoutedEventArgs e)
        {
            bool flag = !this.EnsureConnected();
            if (!flag)
            {
                this.viewModel.RetryFailedItems();
            }
        }

        /// <summary>
        /// Returns true at once when connected. Otherwise it marks the view model offline, shows a
        /// modal message and returns false after the message closes, so callers skip their action.
        /// </summary>
        private bool EnsureConnected()
        {
            bool flag = ConnectionChecker.IsConnected();
            bool result;
            if (flag)
            {
                result = true;
            }
            else
            {
                this.viewModel.IsNoInternet = true;
                MessageDialog dialog = new MessageDialog(StringExtensions.Translate(CallerCheck.GetString(1061135773)), StringExtensions.Translate(CallerCheck.GetString(1061105129)));
                dialog.SetWidth(280);
                dialog.Owner = Window.GetWindow(this);
                dialog.ShowDialog();
                result = false;
            }
            return result;
        }

        private void OnItemMoreClick(object sender, RoutedEventArgs e)
        {
            // A row's DataContext is its DownloadItemViewModel, and a button without one opens no
            // menu.
            DownloadQueuePage.ItemMenuContext context = new DownloadQueuePage.ItemMenuContext();
            context.button = (Button)sender;
            DownloadItemViewModel item = (context.button.DataContext as DownloadItemViewModel);
            bool flag = item == null;
            if (!flag)
            {
                this.contextMenu.Items.Clear();
                bool isFailed = item.IsFailed;
                if (isFailed)
                {
                    // Retry appears only for a failed row, cancel for every row; both entries
                    // carry the item as DataContext for OnRetryItemClick and OnCancelItemClick.
                    this.contextMenu.Items.Add(this.CreateMenuItem(CallerCheck.GetString(1061104945), CallerCheck.GetString(1061105519), new RoutedEventHandler(this.OnRetryItemClick), false, item));
                }
                this.contextMenu.Items.Add(this.CreateMenuItem(CallerCheck.GetString(1061104966), CallerCheck.GetString(1061105386), new RoutedEventHandler(this.OnCancelItemClick), true, item));
                this.contextMenu.PlacementTarget = context.button;
                this.contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
                this.contextMenu.CustomPopupPlacementCallback = new System.Windows.Controls.Primitives.CustomPopupPlacementCallback(context.PlaceMenu);
                this.contextMenu.IsOpen = true;
            }
        }

        private MenuItem CreateMenuItem(string textKey, string iconUri, RoutedEventHandler handler, bool isLast, object dataContext)
        {
            // Icons using the same URI as the clear and cancel entries are drawn at 12 pixels, all
            // others at 16.
            double num = (iconUri == CallerCheck.GetString(1061105386)) ? 12.0 : 16.0;
            // The bitmap serves only as an opacity mask, so it gives the icon its shape while the
            // colour comes from the Fill binding to the nearest MenuItem ancestor.
            Rectangle rectangle = new Rectangle
            {
                Width = num,
                Height = num,
                OpacityMask = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri(iconUri, UriKind.Absolute)))
                {
                    Stretch = System.Windows.Media.Stretch.Uniform
                }
            };
            rectangle.SetBinding(Shape.FillProperty, new Binding(CallerCheck.GetString(1061105002))
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(MenuItem), 1)
            });
            MenuItem menuItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(textKey), handler, dataContext, (Style)base.FindResource(isLast ? CallerCheck.GetString(1061104830) : CallerCheck.GetString(1061104793)), true);
            menuItem.Icon = rectangle;
            return menuItem;
        }

        private void OnRetryItemClick(object sender, RoutedEventArgs e)
        {
            // Reads the item back from the menu item it was attached to in CreateMenuItem; the
            // item is enqueued again only when a connection is present.
            DownloadItemViewModel item = (sender as MenuItem).DataContext as DownloadItemViewModel;
            bool flag = item != null;
            if (flag)
            {
                bool flag2 = !this.EnsureConnected();
                if (!flag2)
                {
                    this.viewModel.EnqueueItemDownload(item);
                }
            }
        }

        private void OnCancelItemClick(object sender, RoutedEventArgs e)
        {
            DownloadItemViewModel item = (sender as MenuItem).DataContext as DownloadItemViewModel;
            bool flag = item != null;
            if (flag)
            {
                this.viewModel.CancelItem(item);
            }
        }

        private void OnPauseClick(object sender, RoutedEventArgs e)
        {
            // One button toggles the state: when paused it resumes all items, otherwise it pauses
            // all of them.
            bool isPaused = this.viewModel.IsPaused;
            if (isPaused)
            {
                this.viewModel.ResumeAll();
            }
            else
            {
                this.viewModel.PauseAll();
            }
        }

        private void OnResumeAreaMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.viewModel.ResumeAll();
        }

        private void OnItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement frameworkElement = (FrameworkElement)sender;
            DownloadItemViewModel item = frameworkElement.DataContext as DownloadItemViewModel;
            // Only queued rows start a drag; a press on any other row passes through unhandled.
            bool flag = item == null || !item.IsQueued;
            if (!flag)
            {
                // A snapshot list supplies the index lookups, so the row's position and the bounds
                // are fixed at press time.
                List<DownloadItemViewModel> list = this.viewModel.Items.ToList<DownloadItemViewModel>();
                this.draggedContainer = (this.itemsList.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement);
                bool flag2 = this.draggedContainer == null;
                if (!flag2)
                {
                    this.dragHandle = frameworkElement;
                    this.draggedItem = item;
                    int num = list.IndexOf(item);
                    this.dragIndex = num;
                    this.targetIndex = num;
                    // The bounds are the first row that is queued or started and the last queued
                    // row. For example, rows in the states started, queued, queued, done give min
                    // 0 and max 2.
                    this.minIndex = list.FindIndex(DownloadQueuePage.PredicateCache.DragMinPredicate ?? (DownloadQueuePage.PredicateCache.DragMinPredicate = new Predicate<DownloadItemViewModel>(DownloadQueuePage.PredicateCache.Instance.MatchDragMin)));
                    this.maxIndex = list.FindLastIndex(DownloadQueuePage.PredicateCache.DragMaxPredicate ?? (DownloadQueuePage.PredicateCache.DragMaxPredicate = new Predicate<DownloadItemViewModel>(DownloadQueuePage.PredicateCache.Instance.MatchDragMax)));
                    this.itemHeight = this.draggedContainer.ActualHeight;
                    this.dragStartY = e.GetPosition(this.itemsList).Y;
                    // If capture fails, the drag state is cleared so later moves and releases are
                    // ignored; when capture succeeds, the press is marked handled.
                    bool flag3 = !frameworkElement.CaptureMouse();
                    if (flag3)
                    {
                        this.draggedItem = null;
                        this.dragHandle = null;
                        this.draggedContainer = null;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        private void OnItemMouseMove(object sender, MouseEventArgs e)
        {
            bool flag = this.draggedItem == null;
            if (!flag)
            {
                // A move with the left button up means the release never arrived here, so the drag
                // is cancelled without reordering.
                bool flag2 = e.LeftButton != MouseButtonState.Pressed;
                if (flag2)
                {
                    this.EndDrag(false);
                }
                else
                {
                    // Scrolling uses the pointer position inside the scroller, while the drag
                    // offset uses itemsList coordinates, which move with the content.
                    this.AutoScroll(e.GetPosition(this.itemsScroller).Y);
                    double num = e.GetPosition(this.itemsList).Y - this.dragStartY;
                    bool flag3 = !this.isReorderActive;
                    if (flag3)
                    {
                        // Below the system drag distance nothing happens, which keeps clicks from
                        // starting a reorder.
                        bool flag4 = Math.Abs(num) < SystemParameters.MinimumVerticalDragDistance;
                        if (flag4)
                        {
                            return;
                        }
                        bool flag5 = !this.BeginReorder();
                        if (flag5)
                        {
                            return;
                        }
                        // BeginReorder may shift dragStartY when the row moved in the list after
                        // the press, so the offset is measured again.
                        num = e.GetPosition(this.itemsList).Y - this.dragStartY;
                    }
                    // Clamps the offset so the row stays between minIndex and maxIndex, then
                    // rounds it to whole rows. With dragIndex 4, minIndex 2, maxIndex 6 and rows
                    // 50 pixels high, the range is -100 to 100. An offset of 130 clamps to 100 and
                    // targets row 6; an offset of 74 rounds 1.48 to 1 and targets row 5.
                    num = Math.Max((double)(this.minIndex - this.dragIndex) * this.itemHeight, Math.Min((double)(this.maxIndex - this.dragIndex) * this.itemHeight, num));
                    DownloadQueuePage.GetTranslateTransform(this.draggedContainer).Y = num;
                    int num2 = this.dragIndex + (int)Math.Round(num / this.itemHeight);
                    // Neighbours are animated again only when the target slot changes, not on
                    // every pixel of movement.
                    bool flag6 = num2 != this.targetIndex;
                    if (flag6)
                    {
                        this.targetIndex = num2;
                        this.AnimateShiftedItems();
                    }
                }
            }
        }

        private void OnItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            bool flag = this.draggedItem == null;
            if (!flag)
            {
                // EndDrag itself skips ReorderItem when the reorder never started or the row ended
                // where it began.
                this.EndDrag(true);
                e.Handled = true;
            }
        }

        private void OnItemLostMouseCapture(object sender, MouseEventArgs e)
        {
            // Capture lost to another element or window cancels the drag.
            bool flag = this.draggedItem != null;
            if (flag)
            {
                this.EndDrag(false);
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels a drag in progress and returns every row to its place.
            bool flag = e.Key == Key.Escape && this.draggedItem != null;
            if (flag)
            {
                this.EndDrag(false);
                e.Handled = true;
            }
        }

        private bool BeginReorder()
        {
            // The list is read again because items may have changed order or state since the
            // press; the row is found by identity.
            List<DownloadItemViewModel> list = this.viewModel.Items.ToList<DownloadItemViewModel>();
            int num = list.IndexOf(this.draggedItem);
            FrameworkElement frameworkElement = (num < 0) ? null : (this.itemsList.ItemContainerGenerator.ContainerFromIndex(num) as FrameworkElement);
            // If the row is gone, has no container or is no longer queued, the drag ends without a
            // reorder.
            bool flag = frameworkElement == null || !this.draggedItem.IsQueued;
            bool result;
            if (flag)
            {
                this.EndDrag(false);
                result = false;
            }
            else
            {
                // Keeps the pointer offset relative to the row's current slot: if the row moved
                // from index 3 to 2 with rows 50 pixels high, dragStartY drops by 50.
                this.dragStartY += (double)(num - this.dragIndex) * this.itemHeight;
                this.dragIndex = (this.targetIndex = num);
                // The bounds are recomputed with the same rules as at press time, but against the
                // fresh list.
                this.minIndex = list.FindIndex(DownloadQueuePage.PredicateCache.ReorderMinPredicate ?? (DownloadQueuePage.PredicateCache.ReorderMinPredicate = new Predicate<DownloadItemViewModel>(DownloadQueuePage.PredicateCache.Instance.MatchReorderMin)));
                this.maxIndex = list.FindLastIndex(DownloadQueuePage.PredicateCache.ReorderMaxPredicate ?? (DownloadQueuePage.PredicateCache.ReorderMaxPredicate = new Predicate<DownloadItemViewModel>(DownloadQueuePage.PredicateCache.Instance.MatchReorderMax)));
                this.draggedContainer = frameworkElement;
                this.isReorderActive = true;
                this.viewModel.IsReordering = true;
                // The raised z-index keeps the dragged row drawn above the rows sliding beneath
                // it.
                Panel.SetZIndex(this.draggedContainer, 1);
                this.draggedContainer.Effect = new System.Windows.Media.Effects.DropShadowEffect
                {
                    BlurRadius = 14.0,
                    ShadowDepth = 3.0,
                    Direction = 270.0,
                    Opacity = 0.3
                };
                result = true;
            }
            return result;
        }

        private void AnimateShiftedItems()
        {
            // Each row within the bounds except the dragged one animates to its slot. Rows between
            // the start and the target slide one row toward the start, and the rest return to 0.
            // With dragIndex 2 and targetIndex 4, rows 3 and 4 move up one row height; moving the
            // target back to 3 returns row 4 to 0.
            for (int i = this.minIndex; i <= this.maxIndex; i++)
            {
                bool flag = i != this.dragIndex;
                if (flag)
                {
                    // Rows whose containers have not been generated are skipped.
                    FrameworkElement frameworkElement = this.itemsList.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                    bool flag2 = frameworkElement != null;
                    if (flag2)
                    {
                        double num = 0.0;
                        bool flag3 = this.dragIndex < this.targetIndex && i > this.dragIndex && i <= this.targetIndex;
                        if (flag3)
                        {
                            num = -this.itemHeight;
                        }
                        else
                        {
                            bool flag4 = this.targetIndex < this.dragIndex && i >= this.targetIndex && i < this.dragIndex;
                            if (flag4)
                            {
                                num = this.itemHeight;
                            }
                        }
                        DownloadQueuePage.GetTranslateTransform(frameworkElement).BeginAnimation(TranslateTransform.YProperty, new System.Windows.Media.Animation.DoubleAnimation(num, DownloadQueuePage.ShiftDuration));
                    }
                }
            }
        }

        private void EndDrag(bool commit)
        {
            DownloadItemViewModel oldItem = this.draggedItem;
            FrameworkElement frameworkElement = this.dragHandle;
            // The values are read before the state is cleared. newItem is the item currently in
            // the target slot, looked up before the list changes, and it is passed to ReorderItem
            // together with the dragged item.
            int num = (this.isReorderActive && this.targetIndex != this.dragIndex) ? 1 : 0;
            DownloadItemViewModel newItem = (num != 0) ? this.viewModel.Items[this.targetIndex] : null;
            // draggedItem is cleared before capture is released, so the LostMouseCapture that this
            // release raises finds no drag and does not call EndDrag again.
            this.draggedItem = null;
            this.dragHandle = null;
            this.isReorderActive = false;
            bool flag = frameworkElement != null;
            if (flag)
            {
                frameworkElement.ReleaseMouseCapture();
            }
            // Every row's transform is reset, not only those within the bounds. The animation has
            // to be removed first because an animated Y overrides the local value set next.
            for (int i = 0; i < this.viewModel.Items.Count; i++)
            {
                FrameworkElement frameworkElement2 = this.itemsList.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                bool flag2 = frameworkElement2 != null;
                if (flag2)
                {
                    TranslateTransform translateTransform = frameworkElement2.RenderTransform as TranslateTransform;
                    bool flag3 = translateTransform != null;
                    if (flag3)
                    {
                        translateTransform.BeginAnimation(TranslateTransform.YProperty, null);
                        translateTransform.Y = 0.0;
                    }
                }
            }
            bool flag4 = this.draggedContainer != null;
            if (flag4)
            {
                Panel.SetZIndex(this.draggedContainer, 0);
                this.draggedContainer.Effect = null;
                this.draggedContainer = null;
            }
            // The reorder is committed only when it was asked for and the row landed in a new
            // slot; a cancel or a drop back in place leaves the order unchanged.
            bool flag5 = commit & num != 0;
            if (flag5)
            {
                this.viewModel.ReorderItem(oldItem, newItem);
            }
            // IsReordering is cleared on every exit, including after a press that never started a
            // reorder.
            this.viewModel.IsReordering = false;
        }

        private void AutoScroll(double pointerY)
        {
            // Within 30 pixels of the top or bottom edge, each mouse move scrolls 12 pixels toward
            // that edge; in a 400-pixel scroller, a pointer at 380 scrolls down.
            bool flag = pointerY < 30.0;
            if (flag)
            {
                this.itemsScroller.ScrollToVerticalOffset(this.itemsScroller.VerticalOffset - 12.0);
            }
            else
            {
                bool flag2 = pointerY > this.itemsScroller.ActualHeight - 30.0;
                if (flag2)
                {
                    this.itemsScroller.ScrollToVerticalOffset(this.itemsScroller.VerticalOffset + 12.0);
                }
            }
        }

        private static TranslateTransform GetTranslateTransform(FrameworkElement element)
        {
            // Any other kind of RenderTransform on the element is replaced by a new
            // TranslateTransform.
            TranslateTransform translateTransform = element.RenderTransform as TranslateTransform;
            bool flag = translateTransform == null;
            if (flag)
            {
                translateTransform = new TranslateTransform();
                element.RenderTransform = translateTransform;
            }
            return translateTransform;
        }

        private void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // The host element shows only for the page-level menu, not for the row menus.
            this.menuHost.Visibility = (this.contextMenu.PlacementTarget == this.moreButton) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            this.menuHost.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Created together with the page, so the same view model is started and stopped on each
        /// Loaded and Unloaded.
        /// </summary>
        private readonly DownloadQueueViewModel viewModel = new DownloadQueueViewModel();

        /// <summary>
        /// A single menu shared by both kinds of more button.
        /// </summary>
        private readonly ContextMenu contextMenu = new ContextMenu();

        private sealed partial class MoreMenuContext
        {
            public Button button;

            public DownloadQueuePage page;

            // The menu opens below the button, its right edge on the button's right edge.
            public System.Windows.Controls.Primitives.CustomPopupPlacement[] PlaceMenu(Size popupSize, Size targetSize, Point offset)
            {
                return new[] { new System.Windows.Controls.Primitives.CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, targetSize.Height), System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical) };
            }
        }

        private sealed partial class ItemMenuContext
        {
            public Button button;

            // The menu opens below the button, its right edge on the button's right edge.
            public System.Windows.Controls.Primitives.CustomPopupPlacement[] PlaceMenu(Size popupSize, Size targetSize, Point offset)
            {
                return new[] { new System.Windows.Controls.Primitives.CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width, targetSize.Height), System.Windows.Controls.Primitives.PopupPrimaryAxis.Vertical) };
            }
        }

        [Serializable]
        private sealed partial class PredicateCache
        {
            /// <summary>
            /// Each delegate is created on first use and then reused from these static fields; the
            /// drag pair and the reorder pair test the same conditions.
            /// </summary>
            public static Predicate<DownloadItemViewModel> DragMinPredicate;

            public static Predicate<DownloadItemViewModel> DragMaxPredicate;

            public static Predicate<DownloadItemViewModel> ReorderMinPredicate;

            public static Predicate<DownloadItemViewModel> ReorderMaxPredicate;

            public static readonly DownloadQueuePage.PredicateCache Instance = new DownloadQueuePage.PredicateCache();

            // A queued row moves between the first row it may be dropped on (queued or downloading,
            // as DownloadQueueViewModel.CanReorder allows) and the last queued row.
            public bool MatchDragMin(DownloadItemViewModel item)
            {
                return item.IsQueued || item.IsStarted;
            }

            public bool MatchDragMax(DownloadItemViewModel item)
            {
                return item.IsQueued;
            }

            public bool MatchReorderMin(DownloadItemViewModel item)
            {
                return item.IsQueued || item.IsStarted;
            }

            public bool MatchReorderMax(DownloadItemViewModel item)
            {
                return item.IsQueued;
            }
        }
    }
}
