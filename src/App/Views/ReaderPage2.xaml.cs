/*
 * Shows a book's pages either in a flip view that turns pages (horizontal mode) or in a scrolling
 * list of page images (vertical mode), with an IFlipViewReader view model doing the page work.
 * When the page loads, it creates a PageViewModel, loads pages for the given ReaderState2, binds
 * the flip view and hooks up keyboard, wheel and mouse-button handlers. Unloading unhooks those
 * handlers and releases the view model and the embedded web view. DispatcherTimers debounce
 * resize, zoom, page-slider and wheel or swipe input, so layout work runs once after the input
 * stops. The page passes itself to the view model in InitializeView, and its public members show
 * messages, move pages and fill the contents and bookmark lists.
 */
using valtara.Business.MyBook.Model;
using valtara.Business.ReadingStats;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WPF.FlipView;

namespace App.Views;

public sealed partial class ReaderPage2 : Page, IReaderControl, IPageListView
{
	/// <summary>
	/// Null until InitializeViewAsync creates it, so handlers that can fire earlier check it for
	/// null first.
	/// </summary>
	private IFlipViewReader viewModel;

	/// <summary>
	/// Set in OnPageLoaded. The zoom and resize ticks change no layout until it is true.
	/// </summary>
	private bool isPageLoaded;

	private ReaderState2 readerState;

	/// <summary>
	/// When true, the first Loaded removes the previous back entry. OpenBookAsync creates pages
	/// this way, so the reader being replaced drops out of the back stack.
	/// </summary>
	private bool removeBackEntry;

	/// <summary>
	/// These three fields are captured on entering full screen and used to restore the host window
	/// on leaving it.
	/// </summary>
	private WindowState savedWindowState;

	private WindowStyle savedWindowStyle;

	private ResizeMode savedResizeMode;

	/// <summary>
	/// One shared menu that the fit, theme, share and right-click handlers clear and fill again
	/// each time they open it.
	/// </summary>
	private ContextMenu contextMenu = new ContextMenu();

	private Window hostWindow;

	/// <summary>
	/// Makes ReleaseResources run only once per load. OnReaderLoaded clears it and puts in a new
	/// web view when the page comes back.
	/// </summary>
	private bool isReleased;

	/// <summary>
	/// Set on the first load failure. After that, HandleLoadError returns early and CanNavigate is
	/// no longer called on the view model.
	/// </summary>
	private bool hasFailed;

	/// <summary>
	/// While a message box from this page is open, further ShowToolbar, HideToolbar and OpenBook
	/// calls do nothing.
	/// </summary>
	private bool isMessageShown;

	private NamedItemList tocList;

	private NamedItemList markerList;

	/// <summary>
	/// Set through ResizeView. While it is wider than the flip view, arrow keys pan the content
	/// instead of turning pages.
	/// </summary>
	private double contentWidth;

	private double contentHeight;

	/// <summary>
	/// Middle-button auto-scroll state: set on middle press, cleared on release, read by each timer
	/// tick.
	/// </summary>
	private bool isMiddleScrolling;

	private Point middleScrollOrigin;

	private DispatcherTimer middleScrollTimer;

	/// <summary>
	/// Kept in a field so that OnPageUnloaded can remove the anonymous handler that
	/// InitializeViewAsync adds.
	/// </summary>
	private MouseButtonEventHandler mouseButtonHandler;

	/// <summary>
	/// This key and tocListKey tell which list host raised a ShowMessage, ShowError or BindList
	/// callback.
	/// </summary>
	private string markerListKey = CallerCheck.GetString(1061103558);

	private string tocListKey = CallerCheck.GetString(1061136632);

	/// <summary>
	/// Each restart helper stops and restarts its timer, so Tick fires once, one interval after the
	/// last event, and the tick handler disables it again. This one waits 1000 ms after resizes or
	/// fit changes.
	/// </summary>
	private DispatcherTimer resizeTimer = new DispatcherTimer
	{
		Interval = new TimeSpan(0, 0, 0, 0, 1000),
		IsEnabled = false
	};

	/// <summary>
	/// While enabled, further wheel or swipe page turns are ignored, which allows at most one turn
	/// per 300 ms.
	/// </summary>
	private DispatcherTimer wheelThrottleTimer = new DispatcherTimer
	{
		Interval = new TimeSpan(0, 0, 0, 0, 300),
		IsEnabled = false
	};

	/// <summary>
	/// Runs the full zoom layout 500 ms after the last zoom slider change.
	/// </summary>
	private DispatcherTimer zoomTimer = new DispatcherTimer
	{
		Interval = new TimeSpan(0, 0, 0, 0, 500),
		IsEnabled = false
	};

	/// <summary>
	/// Moves the view to the slider's page 300 ms after the slider stops changing.
	/// </summary>
	private DispatcherTimer pageChangeTimer = new DispatcherTimer
	{
		Interval = new TimeSpan(0, 0, 0, 0, 300),
		IsEnabled = false
	};

	/// <summary>
	/// The touch X positions at enter and leave, compared by HandleSwipe and then reset to zero.
	/// </summary>
	private double touchEndX;

	private double touchStartX;

	public ReaderPage2(ReaderState2 state, bool removeBackEntry = false)
	{
		InitializeComponent();
		readerState = state;
		// Subscribing here covers the first load. OnReaderLoaded does the real setup on every
		// load.
		base.Loaded += OnReaderLoaded;
		this.removeBackEntry = removeBackEntry;
		// Subscribing to Exit lets resources be released even if the page is never unloaded.
		// ReleaseResources unsubscribes again.
		Application.Current.Exit += OnApplicationExit;
		tocList = new NamedItemList(tocListKey);
		markerList = new NamedItemList(markerListKey);
		resizeTimer.Tick += OnResizeTick;
		zoomTimer.Tick += OnZoomTick;
		wheelThrottleTimer.Tick += OnWheelThrottleTick;
		pageChangeTimer.Tick += OnPageChangeTick;
		ApplyContextMenuBackground();
		// The middle-button scroll timer ticks every 40 ms, which is 25 ticks a second, while the
		// button is held.
		middleScrollTimer = new DispatcherTimer();
		middleScrollTimer.Interval = TimeSpan.FromMilliseconds(40.0);
		middleScrollTimer.Tick += OnMiddleScrollTick;
	}

	/// <summary>
	/// Called from the constructor and again after each theme selection.
	/// </summary>
	private void ApplyContextMenuBackground()
	{
		SolidColorBrush solidColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(CallerCheck.GetString(1061102108)));
		contextMenu.Background = solidColorBrush;
	}

	private void OnWindowDeactivated(object sender, EventArgs e)
	{
		// Does nothing after a failed load or before the view model exists.
		if (!hasFailed && viewModel != null)
		{
			viewModel.CanNavigate(false);
		}
	}

	private void OnApplicationExit(object sender, ExitEventArgs e)
	{
		ReleaseResources();
	}

	/// <summary>
	/// Exit, Unloaded and OpenBookAsync can all call this; isReleased makes every call after the
	/// first return at once. It gives navigation back to the view model unless loading failed, then
	/// closes the document, disposes the web view and turns off window protection.
	/// </summary>
	public void ReleaseResources()
	{
		if (isReleased)
		{
			return;
		}
		isReleased = true;
		Application.Current.Exit -= OnApplicationExit;
		if (viewModel != null)
		{
			if (!hasFailed)
			{
				viewModel.CanNavigate(true);
			}
			viewModel.CloseDocument();
		}
		// A disposed web view cannot be used again, so OnReaderLoaded swaps in a new one at the
		// same index.
		webView.Dispose();
		AppUtilities.SetWindowProtection(false, hostWindow);
	}

	private async void OnReaderLoaded(object sender, RoutedEventArgs e)
	{
		// The web view was disposed when the page was left, so a page that comes back gets a new
		// one in its place.
		if (isReleased)
		{
			// The replacement goes back at the same index, so the panel keeps its order of
			// children.
			int index = loadingPanel.Children.IndexOf(webView);
			loadingPanel.Children.RemoveAt(index);
			webView = new Microsoft.Web.WebView2.Wpf.WebView2();
			loadingPanel.Children.Insert(index, webView);
		}
		isReleased = false;
		// Removing before adding keeps exactly one Exit subscription. The constructor already
		// added one, and a page that is loaded again would otherwise hold two.
		Application.Current.Exit -= OnApplicationExit;
		Application.Current.Exit += OnApplicationExit;
		try
		{
			await InitializeViewAsync();
		}
		catch (Exception ex)
		{
			// Any failure in loading, binding or wiring ends here, and the page navigates back.
			HandleLoadError(ex);
		}
	}

	private void HandleLoadError(Exception error)
	{
		// Only the first failure is reported and navigated away from. Later ones return here.
		if (hasFailed)
		{
			return;
		}
		hasFailed = true;
		// A null reader state gives a null book.
		Book book = readerState?.CurrentBook;
		// Only file access errors are recorded on the book, with the exception type name appended
		// to a fixed prefix.
		bool isAccessError = ReadingProgress.IsFileAccessError(error);
		if (isAccessError)
		{
			ServiceRegistry.GetAccountProvider().MarkBookError(book, CallerCheck.GetString(1061116263) + error.GetType().Name);
		}
		// Deferred at Background priority so leaving the page does not run inside the failing
		// load's call stack; its own errors are logged rather than rethrown.
		base.Dispatcher.BeginInvoke((Action)delegate
		{
			try
			{
				((MainWindow2)Application.Current.MainWindow).NavigateBackFrom(this, false, error.Message);
			}
			catch (Exception ex)
			{
				LocalReport.startErrorLogReport(ex);
			}
		}, DispatcherPriority.Background);
	}

	/// <summary>
	/// Pages are loaded before the view is initialized and bound, because BindFlipView reads the
	/// current page from the view model. The viewport size is taken from the flip view's current
	/// size after binding.
	/// </summary>
	private async Task InitializeViewAsync()
	{
		viewModel = new PageViewModel();
		await viewModel.LoadPagesAsync(readerState);
		viewModel.InitializeView(readerState, this);
		BindFlipView();
		viewModel.SetViewportSize((int)flipView.ActualWidth, (int)flipView.ActualHeight);
		base.DataContext = viewModel;
		// Every subscription from here to the mouse handler is removed in OnPageUnloaded and added
		// again on the next load.
		progressBar.AddConfirmed(OnNotificationConfirmed);
		flipView.PreviewMouseWheel += HandlePreviewMouseWheel;
		thumbnailList.PreviewMouseWheel += HandlePreviewMouseWheel;
		base.PreviewKeyDown += HandlePreviewKeyDown;
		base.PreviewKeyUp += HandlePreviewKeyUp;
		base.PreviewMouseDown += mouseButtonHandler = delegate(object sender, MouseButtonEventArgs e)
		{
			// The back and forward mouse buttons become simulated Left and Right key presses, so
			// they go through HandlePreviewKeyDown like arrow keys.
			if (e.ChangedButton == MouseButton.XButton1 || e.ChangedButton == MouseButton.XButton2)
			{
				KeyboardSimulator.PressKey((e.ChangedButton == MouseButton.XButton1) ? Key.Left : Key.Right);
			}
		};
		Focus();
		SetListVisible(readerState.CurrentReadMode == PageDirection.Vertical);
		UpdateChapterButtonVisibility();
		// GetCurrentPage is zero-based and SetPageVisibleState takes a one-based page, hence the
		// +1.
		SetPageVisibleState(viewModel.GetCurrentPage() + 1, true);
		if (viewModel.IsFullScreenMode())
		{
			SetFullScreen(true);
		}
		// Relies on OnPageLoaded having already set hostWindow.
		hostWindow.LocationChanged += OnWindowLocationChanged;
	}

	private void HandlePreviewKeyUp(object sender, KeyEventArgs e)
	{
		// While the bookmark popup is open, keys are left unhandled so the popup receives them.
		if (markerPopup.IsOpen)
		{
			e.Handled = false;
			return;
		}
		e.Handled = true;
		// Turns the list's scroll viewer back on after HandlePreviewKeyDown turned it off while
		// Ctrl was held.
		if (viewModel.IsVerticalMode())
		{
			(FindScrollViewer(thumbnailList) as ScrollViewer).IsEnabled = true;
		}
	}

	private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
	{
		ReadingTimer.Instance.UserDidInteract();
		if (markerPopup.IsOpen)
		{
			e.Handled = false;
			return;
		}
		// Every other key is marked handled, so the flip view and list do not also act on it.
		e.Handled = true;
		// Vertical mode: Up scrolls back one page height, and Down or Space scrolls forward one.
		if (viewModel.IsVerticalMode())
		{
			if (e.Key == Key.Up)
			{
				ScrollByPage(true);
			}
			else if (e.Key == Key.Down || e.Key == Key.Space)
			{
				ScrollByPage(false);
			}
		}
		else if (contentWidth > flipView.ActualWidth)
		{
			// The content is wider than the flip view, so arrow keys pan it. Space pans sideways
			// in horizontal mode and down otherwise.
			if (e.Key == Key.Right)
			{
				flipView.ScrollToHorizontal(Left: true);
			}
			else if (e.Key == Key.Left)
			{
				flipView.ScrollToHorizontal(Left: false);
			}
			if (e.Key == Key.Up)
			{
				flipView.ScrollToVertical(Up: true);
			}
			else if (e.Key == Key.Down)
			{
				flipView.ScrollToVertical(Up: false);
			}
			else if (e.Key == Key.Space)
			{
				if (viewModel.CurrentReadMode == PageDirection.Horizontal)
				{
					flipView.ScrollToHorizontal(Left: true);
				}
				else
				{
					flipView.ScrollToVertical(Up: false);
				}
			}
		}
		else
		{
			// The content fits the view, so Right or Space turns to the next page and Left to the
			// previous one. Up and Down scroll only when zoomed.
			if (e.Key == Key.Right || e.Key == Key.Space)
			{
				flipView.MoveNextPage();
			}
			else if (e.Key == Key.Left)
			{
				flipView.MovePreviousPage();
			}
			if (viewModel.IsZoomed())
			{
				if (e.Key == Key.Up)
				{
					flipView.ScrollToVertical(Up: true);
				}
				else if (e.Key == Key.Down)
				{
					flipView.ScrollToVertical(Up: false);
				}
			}
		}
		// Escape leaves full screen and also closes the popups.
		if (viewModel.IsFullScreenMode() && e.Key == Key.Escape)
		{
			ToggleFullScreen();
			ClosePopups();
		}
		if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
		{
			if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
			{
				ZoomOut();
			}
			else if (e.Key == Key.OemPlus || e.Key == Key.Add)
			{
				ZoomIn();
			}
			// Turning the list's scroll viewer off while Ctrl is down keeps the list from
			// scrolling during Ctrl zoom. Key up turns it on again.
			if (viewModel.IsVerticalMode())
			{
				(FindScrollViewer(thumbnailList) as ScrollViewer).IsEnabled = false;
			}
		}
	}

	public void BindFlipView()
	{
		// The view model must also implement FlipviewPageChangeCallback; otherwise this cast
		// throws and the load fails.
		flipView.Callback = (FlipviewPageChangeCallback)viewModel;
		flipView.SelectedIndex = viewModel.GetCurrentPage();
		flipView.isEnableTransition = viewModel.isEnableTransition;
	}

	private void OnPageLoaded(object sender, RoutedEventArgs e)
	{
		// Removes the back entry only once, on the first load of a page created with
		// removeBackEntry.
		if (removeBackEntry)
		{
			NavigationService.RemoveBackEntry();
			removeBackEntry = false;
		}
		hostWindow = Window.GetWindow(this);
		((MainWindow2)Application.Current.MainWindow).SetTheme(TextColorScheme.LINK);
		// Books that do not allow capture get window protection. ReleaseResources turns it off
		// again.
		if (!readerState.CurrentBook.checkAllowCapture())
		{
			AppUtilities.SetWindowProtection(true, hostWindow);
		}
		hostWindow.Deactivated += OnWindowDeactivated;
		isPageLoaded = true;
		tocListHost.SetChoiceHandler(this);
		tocListHost.SetChoiceSource(tocList);
		markerListHost.SetChoiceHandler(this);
		markerListHost.SetChoiceSource(markerList);
		ShowDirectionHint();
	}

	private async void ShowDirectionHint()
	{
		// The hint is shown only for books with an inverted reading direction, and it hides itself
		// after 1.5 s.
		if (!readerState.CurrentBook.IsInvertReadDirection)
		{
			return;
		}
		hintGrid.Visibility = Visibility.Visible;
		await Task.Delay(1500);
		hintGrid.Visibility = Visibility.Collapsed;
	}

	private void OnPageUnloaded(object sender, RoutedEventArgs e)
	{
		hostWindow.Deactivated -= OnWindowDeactivated;
		hostWindow.LocationChanged -= OnWindowLocationChanged;
		Application.Current.Exit -= OnApplicationExit;
		// The input handlers are added again when the page is loaded again.
		progressBar.RemoveConfirmed(OnNotificationConfirmed);
		flipView.PreviewMouseWheel -= HandlePreviewMouseWheel;
		thumbnailList.PreviewMouseWheel -= HandlePreviewMouseWheel;
		base.PreviewKeyDown -= HandlePreviewKeyDown;
		base.PreviewKeyUp -= HandlePreviewKeyUp;
		base.PreviewMouseDown -= mouseButtonHandler;
		ReleaseResources();
	}

	private void OnWheelThrottleTick(object sender, EventArgs e)
	{
		wheelThrottleTimer.IsEnabled = false;
	}

	/// <summary>
	/// currentPage is zero-based and SetPageVisibleState takes a one-based page.
	/// </summary>
	private void OnPageChangeTick(object sender, EventArgs e)
	{
		pageChangeTimer.IsEnabled = false;
		SetPageVisibleState(viewModel.currentPage + 1);
	}

	private void OnResizeTick(object sender, EventArgs e)
	{
		resizeTimer.IsEnabled = false;
		RefreshLayoutIfLoaded();
	}

	private void OnZoomTick(object sender, EventArgs e)
	{
		zoomTimer.IsEnabled = false;
		// Zoom layout waits until the page has loaded and a view model exists.
		if (viewModel != null && isPageLoaded)
		{
			viewModel.SetLayout(true, -1, true);
		}
	}

	private void OnWindowLocationChanged(object sender, EventArgs e)
	{
		if (viewModel != null)
		{
			UpdateChapterButtonVisibility();
		}
	}

	private void OnFlipViewSizeChanged(object sender, SizeChangedEventArgs e)
	{
		if (viewModel != null)
		{
			UpdateChapterButtonVisibility();
			// The viewport gets the new size at once. The full relayout comes from the resize
			// timer one second after the last size change.
			using (System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
			{
				viewModel.SetViewportSize((int)flipView.ActualWidth, (int)flipView.ActualHeight);
			}
			RestartResizeTimer();
		}
	}

	private void UpdateChapterButtonVisibility()
	{
		// Vertical mode always hides the chapter buttons. Horizontal mode hides them only when the
		// main window is taller than it is wide.
		if (viewModel.CurrentReadMode == PageDirection.Vertical)
		{
			viewModel.IsHideChangeChapterButton = true;
		}
		else
		{
			viewModel.IsHideChangeChapterButton = IsPortrait();
		}
	}

	private void RefreshLayoutIfLoaded()
	{
		if (viewModel != null && isPageLoaded)
		{
			RefreshLayout();
		}
	}

	private void OnZoomInClick(object sender, RoutedEventArgs e)
	{
		ZoomIn();
	}

	/// <summary>
	/// The zoom-in button, Ctrl+plus and Ctrl+wheel up all end here. The matching zoom-out inputs
	/// end in ZoomOut.
	/// </summary>
	private void ZoomIn()
	{
		viewModel.Refresh();
	}

	private void OnZoomOutClick(object sender, RoutedEventArgs e)
	{
		ZoomOut();
	}

	private void ZoomOut()
	{
		viewModel.UpdateLayout();
	}

	/// <summary>
	/// The visible pages are resized at once, and the full layout follows through the zoom timer.
	/// </summary>
	private void ApplyZoom()
	{
		viewModel.UpdateVisiblePageSizes();
		RestartZoomTimer();
	}

	private void OnFitModeClick(object sender, RoutedEventArgs e)
	{
		ContextMenuHelper.PopulateFitMenu(contextMenu, sender as Button, viewModel.fitMode, OnFitModeSelected);
	}

	private void OnFitModeSelected(object sender, RoutedEventArgs e)
	{
		// The chosen item's header text is parsed back into a fit mode, and the layout is redone
		// through the resize timer.
		viewModel.SetFitMode(FitModeConverter.ParseFitMode(((MenuItem)sender).Header.ToString()));
		viewModel.SetTransitionEnabled(true);
		RestartResizeTimer();
	}

	/// <summary>
	/// Setting IsEnabled to true starts the timer, and Stop then Start resets its interval. For
	/// example, calls at 0 ms and 600 ms give a single tick at 1600 ms.
	/// </summary>
	private void RestartResizeTimer()
	{
		resizeTimer.IsEnabled = true;
		resizeTimer.Stop();
		resizeTimer.Start();
	}

	private void RestartZoomTimer()
	{
		zoomTimer.IsEnabled = true;
		zoomTimer.Stop();
		zoomTimer.Start();
	}

	private void RestartPageChangeTimer()
	{
		pageChangeTimer.IsEnabled = true;
		pageChangeTimer.Stop();
		pageChangeTimer.Start();
	}

	private void OnToolbarToggleClick(object sender, RoutedEventArgs e)
	{
		viewModel.ToggleMenuBar();
	}

	private void OnThemeClick(object sender, RoutedEventArgs e)
	{
		ThemeMenuBuilder.BuildThemeMenu(contextMenu, sender as Button, viewModel.CurrentTheme, OnThemeSelected);
	}

	private void OnTocClick(object sender, RoutedEventArgs e)
	{
		tocPopup.IsOpen = true;
	}

	private void OnBackClick(object sender, RoutedEventArgs e)
	{
		NavigationService.GoBack();
		// Going back from full screen also restores the host window.
		if (viewModel.IsFullScreenMode())
		{
			SetFullScreen(false);
		}
	}

	private void OnThemeSelected(object sender, RoutedEventArgs e)
	{
		// The localized header text is parsed back into a theme. Horizontal mode relays out the
		// pages, and vertical mode forces a new sync of the visible pages.
		ReadingTheme readingTheme = ThemeHelper.ParseThemeLocalized(((MenuItem)sender).Header.ToString());
		viewModel.CurrentTheme = readingTheme;
		if (viewModel.CurrentReadMode == PageDirection.Horizontal)
		{
			viewModel.SetLayout(true, -1, false);
		}
		else
		{
			SyncVisiblePages(true, true);
		}
		ApplyContextMenuBackground();
	}

	private void OnDetailsClick(object sender, RoutedEventArgs e)
	{
		new FeedbackWindow(readerState.CurrentBook.BookID)
		{
			Owner = hostWindow
		}.ShowDialog();
	}

	private void OnShareClick(object sender, RoutedEventArgs e)
	{
		ContextMenuBuilder.PopulateContextMenu(contextMenu, sender as Button, OnShareSelected);
	}

	private void OnShareSelected(object sender, RoutedEventArgs e)
	{
		// The header is compared with two fixed strings, and each builds a different URL from the
		// book's ID and name. A header that matches neither opens nothing.
		string text = ((MenuItem)sender).Header.ToString();
		string bookID = readerState.CurrentBook.BookID;
		string bookName = readerState.CurrentBook.BookName;
		WebViewWindow2 webViewWindow = new WebViewWindow2(string.Empty);
		if (text == CallerCheck.GetString(1061143669))
		{
			webViewWindow.NavigateToCombinedUrl(CallerCheck.GetString(1061101306), bookID + CallerCheck.GetString(1061093814));
			webViewWindow.Show();
		}
		else if (text == CallerCheck.GetString(1061143654))
		{
			webViewWindow.NavigateToCombinedUrl(CallerCheck.GetString(1061103180), bookID + CallerCheck.GetString(1061103024) + bookName + CallerCheck.GetString(1061103010));
			webViewWindow.Show();
		}
	}

	private void RefreshLayout()
	{
		viewModel.SetLayout(true, -1, false);
	}

	/// <summary>
	/// Stores the content size that HandlePreviewKeyDown compares with the flip view width.
	/// </summary>
	public void ResizeView(double width, double height)
	{
		contentWidth = width;
		contentHeight = height;
	}

	private void OnPageSliderChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		if (viewModel != null)
		{
			// The slider is one-based. For example, a value of 5 gives page index 4, and the
			// current page changes only if it is not already 4.
			double num = ((Slider)sender).Value - 1.0;
			if (viewModel.currentPage != (int)num)
			{
				viewModel.SetCurrentPage((int)num);
				// The view itself moves after the slider has been still for 300 ms.
				RestartPageChangeTimer();
				viewModel.RefreshChapterButton();
			}
		}
	}

	public void JumpToPage(int page)
	{
		// The flag is set before the index changes, so this jump is not animated.
		flipView.skipAnimation = true;
		flipView.SelectedIndex = page + 1;
	}

	private void ToggleFullScreen()
	{
		if (!viewModel.IsFullScreenMode())
		{
			// Full screen also switches the view model to fit width, and leaving full screen
			// switches it back.
			viewModel.SetFitWidth(true);
			SetFullScreen(true);
		}
		else
		{
			viewModel.SetFitWidth(false);
			SetFullScreen(false);
		}
	}

	private void SetFullScreen(bool isFullScreen)
	{
		if (isFullScreen)
		{
			flipView.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
			((MainWindow2)Application.Current.MainWindow).buttonPanel.Visibility = Visibility.Hidden;
			((MainWindow2)Application.Current.MainWindow).SetOverlayVisible(true);
			// The old MaxHeight is read before it is raised to the virtual screen height. If it
			// differed, the window is made Normal first, so setting Maximized afterwards is a real
			// state change made with the new style and size limit.
			double maxHeight = hostWindow.MaxHeight;
			hostWindow.MaxHeight = SystemParameters.VirtualScreenHeight;
			// The window is saved before any change, so leaving full screen gets the
			// pre-full-screen values.
			savedWindowState = hostWindow.WindowState;
			savedWindowStyle = hostWindow.WindowStyle;
			savedResizeMode = hostWindow.ResizeMode;
			if (maxHeight != SystemParameters.VirtualScreenHeight)
			{
				hostWindow.WindowState = WindowState.Normal;
			}
			hostWindow.WindowStyle = WindowStyle.None;
			hostWindow.ResizeMode = ResizeMode.NoResize;
			hostWindow.WindowState = WindowState.Maximized;
			((MainWindow2)Application.Current.MainWindow).ResetChromeMargin();
		}
		else
		{
			flipView.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
			((MainWindow2)Application.Current.MainWindow).buttonPanel.Visibility = Visibility.Visible;
			((MainWindow2)Application.Current.MainWindow).SetOverlayVisible(false);
			hostWindow.MaxHeight = double.PositiveInfinity;
			((MainWindow2)Application.Current.MainWindow).ResizeMode = ResizeMode.CanResize;
			((MainWindow2)Application.Current.MainWindow).ResetChromeMargin();
			// Going through Normal first makes restoring a saved Maximized state a real change.
			hostWindow.WindowState = WindowState.Normal;
			hostWindow.WindowState = savedWindowState;
			hostWindow.WindowStyle = savedWindowStyle;
		}
	}

	private void OnFullScreenClick(object sender, RoutedEventArgs e)
	{
		ToggleFullScreen();
	}

	private void OnClosePopupsClick(object sender, RoutedEventArgs e)
	{
		ClosePopups();
	}

	private void ClosePopups()
	{
		tocPopup.IsOpen = false;
		markerPopup.IsOpen = false;
		listPopup.IsOpen = false;
		// After closing every popup, the menu bar is toggled and the flip view's navigation
		// buttons follow the menu bar's new visibility.
		viewModel.ToggleMenuBar();
		flipView.setShowNavigationButton(viewModel.IsMenuBarVisible());
	}

	public void ShowToolbar()
	{
		// The flag is cleared again as soon as ShowOK returns.
		if (!isMessageShown)
		{
			isMessageShown = true;
			WPFCustomMessageBox.CustomMessageBox.ShowOK(CallerCheck.GetString(1061103070), string.Empty, CallerCheck.GetString(1061102855));
			isMessageShown = false;
		}
	}

	public void HideToolbar()
	{
		if (!isMessageShown)
		{
			isMessageShown = true;
			WPFCustomMessageBox.CustomMessageBox.ShowOK(CallerCheck.GetString(1061102856), string.Empty, CallerCheck.GetString(1061102855));
			isMessageShown = false;
		}
	}

	public void CloseReader()
	{
		progressBar.Show();
	}

	public void ResetReader()
	{
		progressBar.Hide();
	}

	public void OpenBook(Book book)
	{
		if (!isMessageShown)
		{
			isMessageShown = true;
			// The book is opened only if the user answers Yes. Either way the flag is cleared
			// afterwards.
			if (WPFCustomMessageBox.CustomMessageBox.ShowYesNo(CallerCheck.GetString(1061102925), CallerCheck.GetString(1061102644), CallerCheck.GetString(1061102626), CallerCheck.GetString(1061144349)) == MessageBoxResult.Yes)
			{
				OpenBookAsync(book);
				isMessageShown = false;
			}
			else
			{
				isMessageShown = false;
			}
		}
	}

	public async void OpenBookAsync(Book book)
	{
		IBookRepository repository = ServiceRegistry.GetAccountProvider();
		// Null or expired books are ignored. Otherwise this page releases its resources before
		// navigating away.
		if (book != null && !repository.IsExpired(book))
		{
			ReleaseResources();
			MainWindow2 mainWindow = (MainWindow2)Application.Current.MainWindow;
			// A downloaded book whose file is present opens in a new reader page that removes this
			// one from the back stack. Any other book goes to a download page instead.
			if (ReadingProgress.IsBookDownloaded(book) && !repository.IsFileMissing(book, CallerCheck.GetString(1061116614)))
			{
				try
				{
					ReaderPage2 page = new ReaderPage2(new ReaderState2(book.BookID, true), true);
					mainWindow.contentFrame.NavigationService.Navigate(page);
				}
				catch (Exception ex)
				{
					// If navigation throws, the error is reported against the book and the frame
					// goes back when it can.
					mainWindow.ReportError(book, ex, CallerCheck.GetString(1061116614));
					if (mainWindow.contentFrame.NavigationService.CanGoBack)
					{
						mainWindow.contentFrame.NavigationService.GoBack();
					}
				}
			}
			else
			{
				DownloadPage bookPage = new DownloadPage(true);
				bookPage.StartDownload(book, CallerCheck.GetString(1061145167));
				mainWindow.contentFrame.NavigationService.Navigate(bookPage);
			}
		}
	}

	/// <summary>
	/// page is one-based. In vertical mode the list index is page-1, or totalPages-page for
	/// inverted books because that list runs in reverse. For example, 10 pages and page 3 give
	/// index 7. An index outside the list is ignored.
	/// </summary>
	public void SetPageVisibleState(int page = 0, bool isInitial = false)
	{
		if (viewModel.CurrentReadMode == PageDirection.Vertical)
		{
			viewModel.GetCurrentPage();
			int num = page;
			if (viewModel.CurrentReadMode == PageDirection.Vertical)
			{
				num = ((!readerState.CurrentBook.IsInvertReadDirection) ? (page - 1) : (viewModel.totalPages - page));
			}
			if (num >= 0 && thumbnailList.Items.Count > 0 && num < thumbnailList.Items.Count)
			{
				thumbnailList.ScrollIntoView(thumbnailList.Items[num]);
			}
		}
		else
		{
			// Horizontal mode selects the zero-based index, sets the zoom for it and schedules a
			// relayout.
			flipView.SelectedIndex = page - 1;
			viewModel.SetZoom(flipView.SelectedIndex);
			RestartResizeTimer();
		}
	}

	public void Initialize()
	{
		bool isVertical = viewModel.CurrentReadMode == PageDirection.Vertical;
		SetListVisible(isVertical);
		int page = viewModel.GetCurrentPage() + 1;
		UpdateChapterButtonVisibility();
		SetPageVisibleState(page);
		viewModel.CanNavigate(false);
	}

	private void SetListVisible(bool isVertical)
	{
		thumbnailList.Visibility = (isVertical ? Visibility.Visible : Visibility.Hidden);
		flipView.Visibility = (isVertical ? Visibility.Hidden : Visibility.Visible);
	}

	/// <summary>
	/// When a list item's container is recycled, its bitmap is dropped so off-screen pages do not
	/// hold image memory.
	/// </summary>
	private void OnCleanUpVirtualizedItem(object sender, CleanUpVirtualizedItemEventArgs e)
	{
		((PageImageModel)e.Value).Bitmap = null;
	}

	private void ScrollByPage(bool up)
	{
		if (FindScrollViewer(thumbnailList) is ScrollViewer scrollViewer)
		{
			// Scrolls by this page's own ActualHeight, not by the list's viewport height.
			double offset = (up ? (scrollViewer.VerticalOffset - ActualHeight) : (scrollViewer.VerticalOffset + ActualHeight));
			scrollViewer.ScrollToVerticalOffset(offset);
		}
	}

	/// <summary>
	/// A depth-first search of the visual tree that returns the element itself or its first
	/// ScrollViewer descendant, or null if there is none.
	/// </summary>
	public DependencyObject FindScrollViewer(DependencyObject element)
	{
		if (element is ScrollViewer)
		{
			return element;
		}
		for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
		{
			DependencyObject child = VisualTreeHelper.GetChild(element, i);
			DependencyObject dependencyObject = FindScrollViewer(child);
			if (dependencyObject != null)
			{
				return dependencyObject;
			}
		}
		return null;
	}

	private void OnListScrollChanged(object sender, ScrollChangedEventArgs e)
	{
		// A negative vertical change means the list scrolled up.
		SyncVisiblePages(e.VerticalChange < 0.0, false);
	}

	private void SyncVisiblePages(bool scrollingUp, bool force)
	{
		if (viewModel != null && viewModel.CurrentReadMode != PageDirection.Horizontal)
		{
			UpdateVisiblePages(scrollingUp, thumbnailList, thumbnailList, force);
		}
	}

	/// <summary>
	/// In the vertical list, the page coming into view (the top one when scrolling up, the bottom
	/// one when scrolling down) becomes the current page and is rendered; the bitmaps of pages far
	/// from the ones in view are freed.
	/// </summary>
	private void UpdateVisiblePages(bool scrollingUp, ListView list, FrameworkElement container, bool force)
	{
		List<int> visible = new List<int>();
		// Only realized containers can count as visible. Items without a container return null and
		// are skipped.
		for (int i = 0; i < list.Items.Count; i++)
		{
			if (IsElementVisible(list.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement, container))
			{
				// The list is reversed for inverted books, so its index maps back to the page index.
				visible.Add(readerState.CurrentBook.IsInvertReadDirection ? list.Items.Count - 1 - i : i);
			}
		}
		if (visible.Count == 0)
		{
			return;
		}
		// For example, with visible pages [3, 4, 5], scrolling down makes 5 current and scrolling
		// up makes 3 current.
		int page = scrollingUp ? visible.First() : visible.Last();
		if (force || page != viewModel.GetCurrentPage())
		{
			viewModel.SetLayout(false, page, false);
			viewModel.RefreshChapterButton();
		}
		// Each call hands the visible pages and their range to the view model, even when the
		// current page stays the same.
		viewModel.SelectPages(visible, visible.Min(), visible.Max());
	}

	private static bool IsElementVisible(FrameworkElement element, FrameworkElement container)
	{
		if (element == null)
		{
			return false;
		}
		if (!element.IsVisible)
		{
			return false;
		}
		Rect rect = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
		Rect rect2 = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
		// An item counts as visible if its top-left or bottom-right corner lies inside the
		// container. An item taller than the container, with both corners outside, counts as not
		// visible.
		return rect2.Contains(rect.TopLeft) || rect2.Contains(rect.BottomRight);
	}

	private void OnPageModeClick(object sender, RoutedEventArgs e)
	{
		viewModel.ToggleDoublePageMode();
	}

	private void OnReadModeClick(object sender, RoutedEventArgs e)
	{
		PageDirection readMode = ((viewModel.CurrentReadMode != PageDirection.Vertical) ? PageDirection.Vertical : PageDirection.Horizontal);
		viewModel.CurrentReadMode = readMode;
	}

	public void ShowMessage(string key)
	{
		// Closes the popup whose key matches. An unknown key does nothing.
		if (key == tocListKey)
		{
			tocPopup.IsOpen = false;
		}
		else if (key == markerListKey)
		{
			markerPopup.IsOpen = false;
		}
	}

	public void ShowError(string key)
	{
		if (key == markerListKey)
		{
			markerPopup.IsOpen = false;
			viewModel.AddBookmark();
		}
	}

	public void BindList(ListBox listBox, string key)
	{
		int selectedIndex = listBox.SelectedIndex;
		// A negative index means nothing is selected, and then nothing happens.
		if (selectedIndex < 0)
		{
			return;
		}
		if (key == tocListKey)
		{
			viewModel.SetTransitionTime(selectedIndex);
			tocPopup.IsOpen = false;
		}
		else if (key == markerListKey)
		{
			viewModel.SetPageIndex(selectedIndex);
			markerPopup.IsOpen = false;
		}
	}

	public void SetBookmarks(List<string> titles)
	{
		// Fills the contents list from plain titles. The overload taking BookItem values fills the
		// bookmark list.
		tocList.Items = titles.ConvertAll((string text) => new BookItem(text));
		tocListHost.SetChoiceSource(tocList);
	}

	private void OnContentsSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		ListBox listBox = sender as ListBox;
		viewModel.GoToPage(listBox.SelectedIndex);
	}

	private void OnListToggleClick(object sender, RoutedEventArgs e)
	{
		// Clearing the selection first lets the same entry raise SelectionChanged again when it is
		// chosen next time.
		contentsListBox.UnselectAll();
		listPopup.IsOpen = !listPopup.IsOpen;
	}

	public void ShowFilters(List<string> items)
	{
		contentsListBox.ItemsSource = items;
	}

	public async void SetLabels(string content, string title)
	{
		loadingText.Text = title;
		listPopup.IsOpen = false;
		loadingPanel.Visibility = Visibility.Visible;
		string userDataFolder = AppPaths.AppDataRoot;
		int primarySize = 300;
		int secondarySize = 50;
		// The web view content is built from fixed pieces, two sizes of 300 and 50, and the given
		// content.
		string text = CallerCheck.GetString(1061116664) + primarySize + CallerCheck.GetString(1061116410) + secondarySize + CallerCheck.GetString(1061116183) + content + CallerCheck.GetString(1061116200);
		CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
		// The web view core is created only once per control, with the app data folder as its user
		// data folder. A new environment object is still created on every call.
		if (webView.CoreWebView2 == null)
		{
			await webView.EnsureCoreWebView2Async(environment);
		}
		webView.NavigateToString(text);
	}

	public void SetLabelsVisible(string url, string title, bool useWebView)
	{
		listPopup.IsOpen = false;
		if (useWebView)
		{
			WebViewWindow webViewWindow = new WebViewWindow(title)
			{
				Owner = Window.GetWindow(this)
			};
			webViewWindow.NavigateTo(url);
			webViewWindow.Show();
			return;
		}
		WebViewWindow2 webViewWindow2 = new WebViewWindow2(title)
		{
			Owner = Window.GetWindow(this)
		};
		webViewWindow2.NavigateToUrl(url);
		webViewWindow2.Show();
	}

	/// <summary>
	/// Blanks the web view and hides its panel. The web view itself stays alive until
	/// ReleaseResources.
	/// </summary>
	private async void OnResetWebViewClick(object sender, RoutedEventArgs e)
	{
		webView.NavigateToString(string.Empty);
		loadingPanel.Visibility = Visibility.Collapsed;
	}

	private void OnMarkerMenuClick(object sender, RoutedEventArgs e)
	{
		markerPopup.IsOpen = !markerPopup.IsOpen;
	}

	private bool IsPortrait()
	{
		MainWindow2 mainWindow = (MainWindow2)Application.Current.MainWindow;
		return mainWindow.ActualWidth < mainWindow.ActualHeight;
	}

	private void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
	{
		ReadingTimer.Instance.UserDidInteract();
		// Ctrl with the wheel zooms instead of turning pages: wheel up zooms in and wheel down
		// zooms out.
		if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
		{
			if (e.Delta > 0)
			{
				ZoomIn();
			}
			else
			{
				ZoomOut();
			}
			return;
		}
		// In vertical or zoomed mode the wheel is left to normal scrolling.
		if (viewModel.IsVerticalMode() || viewModel.IsZoomed())
		{
			return;
		}
		// Fit width in a landscape window ignores the wheel. Otherwise a page turns at most once
		// per 300 ms, with wheel up going back and wheel down going forward.
		bool isFitWidth = viewModel.isFitWidthMode && !IsPortrait();
		if (isFitWidth || wheelThrottleTimer.IsEnabled)
		{
			return;
		}
		wheelThrottleTimer.IsEnabled = true;
		wheelThrottleTimer.Stop();
		wheelThrottleTimer.Start();
		if (e.Delta > 0)
		{
			flipView.MovePreviousPage();
		}
		else
		{
			flipView.MoveNextPage();
		}
	}

	public void SetBookmarks(List<BookItem> markers)
	{
		markerList.Items = markers;
		markerListHost.RefreshItems();
	}

	private void OnPreviousPageClick(object sender, RoutedEventArgs e)
	{
		flipView.MovePreviousPage();
	}

	private void OnNextPageClick(object sender, RoutedEventArgs e)
	{
		flipView.MoveNextPage();
	}

	private void OnContextAreaRightClick(object sender, MouseButtonEventArgs e)
	{
		// Builds a menu with one item that rotates the page, placed at the button that was
		// clicked.
		Style style = ThemeHelper.FindStyle((object)CallerCheck.GetString(1061143645));
		contextMenu.Style = style;
		contextMenu.Items.Clear();
		MenuItem newItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061141523)), OnContextCommandClick, null, null, true);
		contextMenu.Items.Add(newItem);
		contextMenu.PlacementTarget = sender as Button;
		contextMenu.IsOpen = true;
	}

	private void OnContextCommandClick(object sender, RoutedEventArgs e)
	{
		viewModel.Rotate();
	}

	private void OnScrollViewerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
	{
		double delta = e.Delta;
		ScrollViewer scrollViewer = (ScrollViewer)sender;
		// Scrolls 0.6 of the wheel delta. For example, a notch of 120 moves the offset up by 72.
		double offset = scrollViewer.VerticalOffset - delta * 0.6;
		scrollViewer.ScrollToVerticalOffset(offset);
		e.Handled = true;
	}

	private void OnScrollViewerMouseDown(object sender, MouseButtonEventArgs e)
	{
		if (e.MiddleButton == MouseButtonState.Pressed)
		{
			ScrollViewer scrollViewer = (ScrollViewer)sender;
			isMiddleScrolling = true;
			// The press position is the origin, and each timer tick scrolls by the cursor's
			// vertical distance from it.
			middleScrollOrigin = e.GetPosition(this);
			scrollViewer.Cursor = Cursors.ScrollNS;
			middleScrollTimer.Start();
		}
	}

	private void OnScrollViewerMouseUp(object sender, MouseButtonEventArgs e)
	{
		if (e.MiddleButton == MouseButtonState.Released)
		{
			ScrollViewer scrollViewer = (ScrollViewer)sender;
			isMiddleScrolling = false;
			scrollViewer.Cursor = Cursors.Arrow;
			middleScrollTimer.Stop();
		}
	}

	private void OnMiddleScrollTick(object sender, EventArgs e)
	{
		if (isMiddleScrolling)
		{
			ScrollViewer scrollViewer = FindScrollViewer(thumbnailList) as ScrollViewer;
			Point position = Mouse.GetPosition(this);
			// A cursor 100 units below the origin gives vector.Y of -100. That moves the offset by
			// -8 per 40 ms tick, which is -200 per second.
			Vector vector = middleScrollOrigin - position;
			scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + vector.Y * 0.08);
		}
	}

	private void OnResetZoomClick(object sender, RoutedEventArgs e)
	{
		viewModel.SetDisplayScale(0);
	}

	private void OnZoomSliderChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		Slider slider = sender as Slider;
		// Rounds the slider to a whole number and writes it back, so the slider snaps to integers
		// before the scale is applied.
		int num = (int)Math.Round(slider.Value) * 1;
		slider.Value = num;
		viewModel.SetDisplayScale(num);
		ApplyZoom();
	}

	private void HandleSwipe()
	{
		// Swipes turn pages only in horizontal mode, and they share the wheel throttle.
		if (viewModel.CurrentReadMode == PageDirection.Horizontal && !wheelThrottleTimer.IsEnabled)
		{
			wheelThrottleTimer.IsEnabled = true;
			wheelThrottleTimer.Stop();
			wheelThrottleTimer.Start();
			// Moving more than 100 units to the right goes back a page, and more than 100 to the
			// left goes forward. For example, a start of 400 and an end of 250 turns to the next
			// page.
			if (touchStartX + 100.0 < touchEndX)
			{
				flipView.MovePreviousPage();
			}
			else if (touchStartX - 100.0 > touchEndX)
			{
				flipView.MoveNextPage();
			}
			touchEndX = 0.0;
			touchStartX = 0.0;
		}
	}

	private void OnFlipViewTouchEnter(object sender, TouchEventArgs e)
	{
		Point position = e.GetTouchPoint(sender as IInputElement).Position;
		touchStartX = position.X;
	}

	private void OnFlipViewTouchLeave(object sender, TouchEventArgs e)
	{
		Point position = e.GetTouchPoint(sender as IInputElement).Position;
		touchEndX = position.X;
		HandleSwipe();
	}

	private void OnNotificationConfirmed(object sender, EventArgs e)
	{
		// Confirming the progress bar's notification reloads the pages.
		viewModel.ReloadPages();
	}
}
