// Stands in for the lost outside sign-in page (Facebook, LINE, Apple, Google): the provider's sign-in web
// page can't be had, so this page only opens the address built from its values in a WebView2 and lets the
// user go back. It fills none of the results (nor IsRunning); the statics are read by LoginPage, SettingsPage and
// UserProfilePage when the user comes back (RetryCount -1 = no result).
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace App.Views
{
    public sealed class WebConsentPage : Page
    {
        public static string CurrentTitle;
        public static int RetryCount = -1;
        public static string LastUrl;
        public static string ErrorText;
        public static string ResultMessage;
        public static bool IsRunning;
        public static bool IsBusy;
        public static TextFieldSet PendingResult;

        public string ConsentVersion;
        public string ApplicationId;
        public string ExtraQuery = string.Empty;
        public string AdditionalQuery = string.Empty;

        private readonly WebView2 browser = new WebView2();

        public WebConsentPage()
        {
            Button backButton = new Button { Content = "←", MinWidth = 40, HorizontalAlignment = HorizontalAlignment.Left };
            backButton.Click += OnBackClick;
            DockPanel root = new DockPanel();
            DockPanel.SetDock(backButton, Dock.Top);
            root.Children.Add(backButton);
            root.Children.Add(browser);
            Content = root;
            Loaded += OnLoaded;
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataRoot, null);
            await browser.EnsureCoreWebView2Async(environment);
            browser.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
            browser.CoreWebView2.Navigate(AppPaths.ServerLoginHost + string.Format(ConsentVersion, ApplicationId, ExtraQuery, AdditionalQuery));
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
