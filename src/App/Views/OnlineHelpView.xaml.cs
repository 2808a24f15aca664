/*
 * Shows a help page in an embedded WebView2 control and opens any new-window request in the
 * system's default browser instead. The constructor starts the browser setup without awaiting it.
 */
using System;
using System.Windows.Controls;

namespace App.Views;

public sealed partial class BrowserPage : Page
{
    private string helpUrl = AppPaths.IsDebugBuild ? "https://manga-downloader.org" : "https://manga-downloader.org/index_x86/index32.html";
    private IAsyncOperations hostProvider = ServiceRegistry.GetHostProvider();

    public BrowserPage()
    {
        InitializeComponent();
        InitializeBrowser();
        StatusText.Text = StringExtensions.Translate("Online_Help_Collecting_Data");
    }

    private async void InitializeBrowser()
    {
        // Browser data is kept under AppPaths.AppDataRoot; the null arguments use the default
        // runtime and options.
        var environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataRoot, null);
        await WebView.EnsureCoreWebView2Async(environment);

        // Replaces the whole user agent string.
        WebView.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
        WebView.CoreWebView2.NewWindowRequested += WebView_NewWindowRequested;
        // The handler is attached before navigation begins.
        WebView.Source = new Uri(helpUrl);
    }

    private void WebView_NewWindowRequested(object? sender, Microsoft.Web.WebView2.Core.CoreWebView2NewWindowRequestedEventArgs e)
    {
        var uri = e.Uri;
        // Marking the request handled blocks the popup even when the URI is rejected below; only
        // absolute http or https addresses reach the shell.
        e.Handled = true;

        if (!Uri.TryCreate(uri, UriKind.Absolute, out var target) ||
            (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
        {
            return;
        }

        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(target.AbsoluteUri) { UseShellExecute = true });
    }
}
