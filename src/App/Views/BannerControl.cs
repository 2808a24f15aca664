/*
 * Shows the update service's active banner image and keeps it in step with that service. Loading
 * subscribes to the service's change event and unloading unsubscribes. Each change rebuilds the
 * image URL and reloads the bitmap only when the URL differs. The control stays collapsed until an
 * image has loaded, and each load carries its URL in an ImageLoadContext so that a late result for
 * an older URL is ignored.
 */
namespace App.Views {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Media.Imaging;

    public sealed partial class BannerControl : System.Windows.Controls.UserControl {
        private string currentImageUrl;
        private bool isImageShown;
        private readonly IEventSubscriber updateService = ServiceRegistry.GetUpdateService();
        private readonly IAsyncOperations hostProvider = ServiceRegistry.GetHostProvider();
        /// <summary>
        /// Read and written through the IsEnabled methods below, which hide the inherited property;
        /// when false, OnLoaded subscribes to nothing and shows nothing.
        /// </summary>
        private bool isEnabled = true;

        public BannerControl() {
            InitializeComponent();
        }
        public new bool IsEnabled() {
            return isEnabled;
        }
        public new void IsEnabled(bool value) {
            this.isEnabled = value;
        }
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {
            if (!this.IsEnabled())
                return;
            // Removing before adding keeps a single subscription when Loaded fires more than once;
            // a new delegate for the same method and instance compares equal, so the removal
            // matches.
            this.updateService.RemoveChanged(new System.EventHandler(this.OnBannerChanged));
            this.updateService.AddChanged(new System.EventHandler(this.OnBannerChanged));
            this.ShowBanner(this.updateService.GetActiveBubble());
        }
        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e) {
            this.updateService.RemoveChanged(new System.EventHandler(this.OnBannerChanged));
        }
        private void OnBannerChanged(object sender, EventArgs e) {
            this.ShowBanner(this.updateService.GetActiveBubble());
        }
        private void ShowBanner(UrlBuilder builder) {
            BannerControl.ImageLoadContext context = new BannerControl.ImageLoadContext();
            context.Owner = this;
            // With no active bubble the builder is null, and so is the URL; a language mode of 1
            // is passed to the builder as true.
            context.ImageUrl = builder?.BuildUrl(this.hostProvider.GetCurrentUser().LanguageMode == 1);
            if (context.ImageUrl == null) {
                this.currentImageUrl = null;
                this.isImageShown = false;
                this.BannerImage.Source = null;
                this.Visibility = Visibility.Collapsed;
                return;
            }
            // For an unchanged URL there is no reload; the visibility left by the last load result
            // is restored.
            if (context.ImageUrl == this.currentImageUrl) {
                this.Visibility = this.isImageShown ? Visibility.Visible : Visibility.Collapsed;
                return;
            }
            this.currentImageUrl = context.ImageUrl;
            this.isImageShown = false;
            this.Visibility = Visibility.Collapsed;
            try {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(context.ImageUrl, UriKind.Absolute);
                // OnLoad with IgnoreImageCache reads the whole image when it becomes available,
                // without reusing an earlier cached copy of the same URI.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.EndInit();
                // Handlers are needed only for a remote download; otherwise the bitmap is already
                // loaded, and success is reported directly below.
                if (image.IsDownloading) {
                    image.DownloadCompleted += context.OnDownloadEnded;
                    image.DownloadFailed += context.OnDownloadEnded;
                    image.DecodeFailed += context.OnDecodeFailed;
                }
                this.BannerImage.Source = image;
                if (image.IsDownloading)
                    return;
                this.OnImageLoaded(context.ImageUrl, true);
            } catch (Exception) {
                // A relative or malformed URL makes the Uri constructor throw, which lands here as
                // a failed load.
                this.OnImageLoaded(context.ImageUrl, false);
            }
        }
        private void OnImageLoaded(string url, bool success) {
            if (url != this.currentImageUrl)
                return;
            this.isImageShown = success;
            this.Visibility = success ? Visibility.Visible : Visibility.Collapsed;
            if (success == false) {
                // Clearing the URL on failure lets the next ShowBanner with the same URL try again
                // instead of taking the unchanged-URL shortcut.
                this.currentImageUrl = null;
                this.BannerImage.Source = null;
            }
        }
        private async void OnOpenLinkClick(object sender, RoutedEventArgs e) {
            if (ConnectionChecker.IsConnected() == false) {
                MessageDialog dialog = new MessageDialog(StringExtensions.Translate(CallerCheck.anw(1061135773)), StringExtensions.Translate(CallerCheck.anw(1061149263)));
                dialog.SetWidth(280);
                dialog.Owner = Window.GetWindow(this);
                dialog.ShowDialog();
                return;
            }
            try {
                string link = await this.updateService.GetTargetUrlAsync();
                // Only an absolute http or https URL is handed to the shell; anything else is
                // ignored, and so is any exception from fetching it.
                if (!string.IsNullOrEmpty(link)
                    && Uri.TryCreate(link, UriKind.Absolute, out Uri target)
                    && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)) {
                    Process.Start(new ProcessStartInfo(target.AbsoluteUri) { UseShellExecute = true });
                }
            } catch (Exception) {
            }
        }
        private async void OnDismissClick(object sender, RoutedEventArgs e) {
            try {
                await this.updateService.CloseBubbleAsync();
            } catch (Exception) {
            }
        }
        private sealed partial class ImageLoadContext {
            /// <summary>
            /// Set once per ShowBanner call, so each image's handlers report against the URL they
            /// were created for.
            /// </summary>
            public BannerControl Owner;
            public string ImageUrl;

            // DownloadCompleted and DownloadFailed both end here; only a failure carries ExceptionEventArgs.
            public void OnDownloadEnded(object sender, EventArgs e) {
                this.Owner.OnImageLoaded(this.ImageUrl, !(e is System.Windows.Media.ExceptionEventArgs));
            }

            public void OnDecodeFailed(object sender, System.Windows.Media.ExceptionEventArgs e) {
                this.Owner.OnImageLoaded(this.ImageUrl, false);
            }
        }
    }
}
