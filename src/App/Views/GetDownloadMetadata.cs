/*
 * Hosts a web page in a window that gathers a star rating, an agreement checkbox and comment text,
 * then passes them to a view model for submission. WebView2 starts only after the window first
 * renders. It navigates to a theme-dependent URL, and the page counts as usable only once a script
 * probe returns an expected string. A 20-second timer and each load failure lead to one
 * error-and-close routine. The isPageReady, isErrorShown and isClosed flags are shared by the
 * async handlers, so callbacks that arrive after closing or after the page is ready stop early. A
 * separate converter maps FitMode values to bitmap images.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;
using System.Windows.Threading;
using static CallerCheck;
using static StringExtensions;
using Newtonsoft.Json;


namespace App.Views
{

    public sealed partial class FeedbackWindow : Window
    {
        /// <summary>
        /// Set only after the first successful navigation passes the script probe. Once true, later
        /// navigations are cancelled and a late timeout tick does nothing.
        /// </summary>
        private bool isPageReady;
        /// <summary>
        /// Lets only the first failure report show a dialog, even when the timeout and a failed
        /// navigation both fire.
        /// </summary>
        private bool isErrorShown;
        private readonly String feedbackUrl = anw(1061098957);
        /// <summary>
        /// Set in OnClosed. Async handlers check it after each await, because the window can close
        /// while they are suspended.
        /// </summary>
        private bool isClosed;
        /// <summary>
        /// Started before the WebView2 environment is created, so the 20 seconds cover both
        /// environment setup and the first navigation.
        /// </summary>
        private readonly DispatcherTimer loadTimeout = new DispatcherTimer { Interval = TimeSpan.FromSeconds(20) };
        private ReviewViewModel viewModel;
        /// <summary>
        /// Only subscribes to render and close events here, so no WebView2 work runs before the
        /// window is shown.
        /// </summary>
        public FeedbackWindow(String id)
        {
            InitializeComponent();
            ApplyLocalizedText();
            viewModel = new ReviewViewModel(id, this);
            DataContext = viewModel;
           
            ContentRendered += OnContentRendered;
            Closed += OnClosed;
        }

        /// <summary>
        /// Fills the checkbox and title from translated strings before the view model becomes the
        /// DataContext.
        /// </summary>
        private void ApplyLocalizedText()
        {
            String agreeText = StringExtensions.Translate(anw(1061138994));

            AgreeCheckBox.Content = agreeText;

            TitleText.Text = StringExtensions.Translate(anw(1061098756));
        }

        /// <summary>
        /// Unsubscribes first so the WebView is initialized once, even if ContentRendered fires
        /// again.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            ContentRendered -= OnContentRendered;
            InitializeWebViewAsync();
        }

        /// <summary>
        /// Sets the flag first so pending continuations see the closed state. Stops and detaches
        /// the timer, and ignores any exception from disposing the WebView.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            isClosed = true;
            loadTimeout.Stop();
            loadTimeout.Tick -= OnLoadTimeout;
            try
            {
                WebView.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// The connectivity check runs before the timer starts, so an offline machine gets the
        /// error at once instead of after 20 seconds.
        /// </summary>
        public async void InitializeWebViewAsync()
        {
            if (!ConnectionChecker.IsConnected())
            {
                ShowErrorAndClose(StringExtensions.Translate(anw(1061149263)));
                return;
            }
            loadTimeout.Tick += OnLoadTimeout;
            loadTimeout.Start();

            try
            {
                // Passing AppPaths.AppDataRoot as the user data folder keeps browser profile data
                // under the app's own data root.
                var env = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataRoot, null);
                await WebView.EnsureCoreWebView2Async(env);
            }
            catch (Exception)
            {
                ShowErrorAndClose(StringExtensions.Translate(anw(1061099048)));
                return;
            }

            // The window may have closed during the awaits above, so the WebView must not be
            // configured after that.
            if (isClosed)
            {
                return;
            }

            // Turns off the context menu, dev tools, status bar and browser shortcut keys,
            // limiting the user to the page's own controls.
            WebView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
            WebView.CoreWebView2.Settings.AreDevToolsEnabled = false;
            WebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
            WebView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
            WebView.CoreWebView2.NavigationStarting += OnNavigationStarting;
            WebView.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
            WebView.NavigationCompleted += OnNavigationCompleted;
            WebView.CoreWebView2.Navigate(GetFeedbackUrl());
        }

        /// <summary>
        /// Appends a fixed separator and one of two suffixes to the base URL, chosen by whether the
        /// app theme is dark.
        /// </summary>
        private String GetFeedbackUrl()
        {
            return feedbackUrl + anw(1061098806) + (ThemeHelper.IsDarkTheme() ? anw(1061148914) : anw(1061155680));
        }

        /// <summary>
        /// One-shot: stops itself, and gives up on the page only if the probe has not yet marked it
        /// ready.
        /// </summary>
        private void OnLoadTimeout(object sender, EventArgs e)
        {
            loadTimeout.Stop();
            if (isPageReady)
            {
                return;
            }
            ShowErrorAndClose(StringExtensions.Translate(anw(1061099048)));
        }

        /// <summary>
        /// After the page is ready, any further navigation is cancelled, which keeps the view on
        /// the loaded page.
        /// </summary>
        private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (isPageReady)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Marking the request handled without supplying a new window means no popup opens.
        /// </summary>
        private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            e.Handled = true;

        }

        /// <summary>
        /// The timer stops on any completion, so the probe below runs without a time limit. Only
        /// the first completion before readiness is processed, because isPageReady is set further
        /// down.
        /// </summary>
        private async void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            loadTimeout.Stop();

            if (isClosed || isPageReady)
            {
                return;
            }

            if (!e.IsSuccess)
            {
                ShowErrorAndClose(StringExtensions.Translate(anw(1061099048)));
                return;
            }

            // If the probe fails or returns something else, the page is treated as broken even
            // though navigation succeeded.
            bool isReady = await IsPageReadyAsync();
            if (isClosed)
            {
                return;
            }

            if (!isReady)
            {
                ShowErrorAndClose(StringExtensions.Translate(anw(1061099048)));
                return;
            }
            isPageReady = true;
            // The loading panel is swapped for the WebView only at this point, so a half-loaded
            // page is never shown.
            LoadingPanel.Visibility = Visibility.Collapsed;
            WebView.Visibility = Visibility.Visible;
            try
            {
                // Both scripts are best-effort: failures are swallowed, and the second waits 400
                // ms after the first.
                await WebView.CoreWebView2.ExecuteScriptAsync(anw(1061098902));
            }
            catch
            {
            }

            try
            {
                await Task.Delay(400);
                await WebView.CallScriptAsync(anw(1061098975), new object[0]);
            }
            catch
            {
            }
        }

        /// <summary>
        /// ExecuteScriptAsync returns its result as JSON, so a page value of "ok" arrives as
        /// "\"ok\"" and is decoded before comparison. A non-string result or any exception yields
        /// false.
        /// </summary>
        private async Task<bool> IsPageReadyAsync()
        {
            try
            {
                string result = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(await WebView.CoreWebView2.ExecuteScriptAsync(anw(1061099020)));
                return anw(1061099047).Equals(result);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The first call wins. The modal dialog blocks until it is dismissed, and only then does
        /// the window close.
        /// </summary>
        private void ShowErrorAndClose(String message)
        {
            if (isErrorShown)
            {
                return;
            }
            isErrorShown = true;
            loadTimeout.Stop();
            ShowMessage(message);
            Close();
        }

        /// <summary>
        /// Shows a modal dialog owned by this window, 280 wide, with a translated title.
        /// </summary>
        internal void ShowMessage(String message)
        {
            MessageDialog dialog = new MessageDialog(StringExtensions.Translate(anw(1061135773)), message);
            dialog.SetWidth(280);
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Swaps in a fallback thumbnail when the bound image fails to load.
        /// </summary>
        private void OnThumbnailFailed(object sender, ExceptionRoutedEventArgs e)
        {
            viewModel.Thumbnail = anw(1061098787);
        }

        /// <summary>
        /// Runs the same page read that Send uses, ignoring any exception.
        /// </summary>
        private async void OnFetchCommentsClick(object sender, RoutedEventArgs e)
        {
            try
            {
                await ReadCommentsAsync();
            }
            catch (Exception)
            {
                //ignored
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Refuses to send until the page is ready. The send button stays disabled while the page
        /// is read, so repeated clicks cannot start overlapping reads.
        /// </summary>
        private async void OnSendClick(object sender, RoutedEventArgs e)
        {
            if (!isPageReady)
            {
                ShowMessage(StringExtensions.Translate(anw(1061099048)));
                return;
            }

            viewModel.IsEnableSendButton = false;
            try
            {
                String comments = await ReadCommentsAsync();
                viewModel.IsEnableSendButton = true;
                if (isClosed)
                {
                    return;
                }

                // A JSON null from the page decodes to null here, and is reported to the user
                // instead of being submitted.
                if (comments == null)
                {
                    ShowMessage(StringExtensions.Translate(anw(1061099127)));
                    return;
                }

                viewModel.Comments = comments;
                viewModel.SubmitReview();

            }
            catch (Exception)
            {
                viewModel.IsEnableSendButton = true;
            }
        }

        /// <summary>
        /// The script result is JSON-decoded to a string. Exceptions propagate to the caller, where
        /// OnSendClick re-enables the button.
        /// </summary>
        private async Task<String> ReadCommentsAsync()
        {
            return  Newtonsoft.Json.JsonConvert.DeserializeObject<string>(await WebView.CallScriptAsync(anw(1061099034), new object[0]));
        }


        /// <summary>
        /// Hover preview: the star matched by the button name and every star before it get the
        /// highlight tag, and later stars are cleared. For example, the third name tags stars 1 to
        /// 3 and clears 4 and 5. An unmatched name changes nothing.
        /// </summary>
        private void OnStarMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            string name = ((Button)sender).Name;
            if (name == anw(1061098818))
            {
                RatingStar1.Tag = anw(1061098625);
                RatingStar2.Tag = string.Empty;
                RatingStar3.Tag = string.Empty;
                RatingStar4.Tag = string.Empty;
                RatingStar5.Tag = string.Empty;
            }
            else if (name == anw(1061098869))
            {
                RatingStar1.Tag = anw(1061098625);
                RatingStar2.Tag = anw(1061098625);
                RatingStar3.Tag = string.Empty;
                RatingStar4.Tag = string.Empty;
                RatingStar5.Tag = string.Empty;
            }
            else if (name == anw(1061098872))
            {
                RatingStar1.Tag = anw(1061098625);
                RatingStar2.Tag = anw(1061098625);
                RatingStar3.Tag = anw(1061098625);
                RatingStar4.Tag = string.Empty;
                RatingStar5.Tag = string.Empty;
            }
            else if (name == anw(1061098859))
            {
                RatingStar1.Tag = anw(1061098625);
                RatingStar2.Tag = anw(1061098625);
                RatingStar3.Tag = anw(1061098625);
                RatingStar4.Tag = anw(1061098625);
                RatingStar5.Tag = string.Empty;
            }
            else if (name == anw(1061098654))
            {
                RatingStar1.Tag = anw(1061098625);
                RatingStar2.Tag = anw(1061098625);
                RatingStar3.Tag = anw(1061098625);
                RatingStar4.Tag = anw(1061098625);
                RatingStar5.Tag = anw(1061098625);
            }
        }

        /// <summary>
        /// Restores the tags from the committed rating after hovering. A rating outside 0 to 5
        /// leaves the tags as the hover set them.
        /// </summary>
        private void OnStarMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Button star = (Button)sender;

            switch (viewModel.Rating)
            {
                case 0:
                    RatingStar1.Tag = string.Empty;
                    RatingStar2.Tag = string.Empty;
                    RatingStar3.Tag = string.Empty;
                    RatingStar4.Tag = string.Empty;
                    RatingStar5.Tag = string.Empty;
                    break;
                case 1:
                    RatingStar1.Tag = anw(1061098625);
                    RatingStar2.Tag = string.Empty;
                    RatingStar3.Tag = string.Empty;
                    RatingStar4.Tag = string.Empty;
                    RatingStar5.Tag = string.Empty;
                    break;
                case 2:
                    RatingStar1.Tag = anw(1061098625);
                    RatingStar2.Tag = anw(1061098625);
                    RatingStar3.Tag = string.Empty;
                    RatingStar4.Tag = string.Empty;
                    RatingStar5.Tag = string.Empty;
                    break;
                case 3:
                    RatingStar1.Tag = anw(1061098625);
                    RatingStar2.Tag = anw(1061098625);
                    RatingStar3.Tag = anw(1061098625);
                    RatingStar4.Tag = string.Empty;
                    RatingStar5.Tag = string.Empty;
                    break;
                case 4:
                    RatingStar1.Tag = anw(1061098625);
                    RatingStar2.Tag = anw(1061098625);
                    RatingStar3.Tag = anw(1061098625);
                    RatingStar4.Tag = anw(1061098625);
                    RatingStar5.Tag = string.Empty;
                    break;
                case 5:
                    RatingStar1.Tag = anw(1061098625);
                    RatingStar2.Tag = anw(1061098625);
                    RatingStar3.Tag = anw(1061098625);
                    RatingStar4.Tag = anw(1061098625);
                    RatingStar5.Tag = anw(1061098625);
                    break;
            }
        }

        /// <summary>
        /// Maps the button name to a rating from 1 to 5. An unknown name leaves the rating
        /// unchanged. The tags catch up on the next mouse leave.
        /// </summary>
        private void OnStarClick(object sender, RoutedEventArgs e)
        {
            string name = ((Button)sender).Name;
            if (name == anw(1061098818))
            {
                viewModel.Rating = 1;
            }
            else if (name == anw(1061098869))
            {
                viewModel.Rating = 2;
            }
            else if (name == anw(1061098872))
            {
                viewModel.Rating = 3;
            }
            else if (name == anw(1061098859))
            {
                viewModel.Rating = 4;
            }
            else if (name == anw(1061098654))
            {
                viewModel.Rating = 5;
            }
        }
        /// <summary>
        /// Checking the agreement box sets the view model's IsBusy to true, and unchecking sets it
        /// back to false.
        /// </summary>
        private void OnAgreeChecked(object sender, RoutedEventArgs e)
        {
            viewModel.IsBusy = true;
        }
        private void OnAgreeUnchecked(object sender, RoutedEventArgs e)
        {
            viewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// Picks one of three images by FitMode: fit_height, fit_width, or any other value. The initial
    /// value matches the fit_width choice and is overwritten in every branch.
    /// </summary>
    public sealed class RatingImageConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String thumb = anw(1061116917);
            // Unboxing requires value to be a boxed FitMode. Any other type, or null, throws.
            if ((FitMode)value == FitMode.fit_height)
            {
                thumb = anw(1061116682);
            }
            else if ((FitMode)value == FitMode.fit_width)
            {
                thumb = anw(1061116917);
            }
            else
            {
                thumb = anw(1061116750);
            }
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(thumb, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Returns null, so the conversion only runs from source to target.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
