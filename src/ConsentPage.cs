using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace App.Views
{
    /// <summary>
    /// Registration page opened from the login page: the account site in a WebView2. The site reports
    /// its result through the script object RecordForwarder, which hands it to ShowResult.
    /// </summary>
    public sealed class ConsentPage : Page
    {
        private readonly WebView2 browser = new WebView2();

        public ConsentPage()
        {
            Button backButton = new Button { Content = "←", MinWidth = 40, HorizontalAlignment = HorizontalAlignment.Left };
            backButton.Click += (sender, e) => GoBack();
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
            browser.CoreWebView2.AddHostObjectToScript(nameof(RecordForwarder), new RecordForwarder(this));
            browser.CoreWebView2.Navigate(AppPaths.ServerDataRoot);
        }

        /// <summary>
        /// Shows the message the site sent and returns to the login page.
        /// </summary>
        public void ShowResult(StatusInfo status)
        {
            MessageDialog dialog = new MessageDialog(status.Title, status.Message) { Owner = Window.GetWindow(this) };
            dialog.ShowDialog();
            GoBack();
        }

        private void GoBack()
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
