using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace App.Views
{
    /// <summary>
    /// A titled page with a back button and a WebView2 that shows one server page (help, support,
    /// change password, ...). The browser keeps its data under the app data folder, as the other pages do.
    /// </summary>
    public sealed class WebViewPage2 : Page
    {
        private readonly WebView2 browser = new WebView2();

        public WebViewPage2(string title)
        {
            Title = title;
            Button backButton = new Button { Content = "←", MinWidth = 40 };
            backButton.Click += OnBackClick;
            DockPanel header = new DockPanel();
            header.Children.Add(backButton);
            header.Children.Add(new TextBlock { Text = title, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 0, 0, 0) });
            DockPanel root = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            root.Children.Add(header);
            root.Children.Add(browser);
            Content = root;
        }

        public Task OpenUrlAsync(string url, string query)
        {
            return NavigateAsync(url + query);
        }

        public Task OpenRawUrlAsync(string root, string url)
        {
            return NavigateAsync(root + url);
        }

        private async Task NavigateAsync(string address)
        {
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataRoot, null);
            await browser.EnsureCoreWebView2Async(environment);
            browser.CoreWebView2.Navigate(address);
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
