/*
 * Hosts a WebView2 control in a window and navigates it to a full URL, or to a base URL joined
 * with a path. Each navigation first creates an environment whose user data lives under
 * AppPaths.AppDataRoot, then sets the browser's user agent to AppPaths.BaseFolderName.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace App.Views;

public sealed partial class WebViewWindow2 : Window
{
	public WebViewWindow2(string title = "")
	{
		InitializeComponent();
		if (!title.IsEmpty())
		{
			base.Title = title;
		}
	}

	public void NavigateToUrl(string url)
	{
		var uri = new Uri(url);
		Navigate(uri);
	}

	public void NavigateToCombinedUrl(string baseUrl, string path)
	{
		// This is plain concatenation, so the separator must already end baseUrl or start path.
		var uri = new Uri(baseUrl + path);
		Navigate(uri);
	}

	private async void Navigate(Uri uri)
	{
		var environment = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataRoot);
		await webView.EnsureCoreWebView2Async(environment);
		webView.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
		webView.Source = uri;
	}

	private async void OnUnloaded(object sender, RoutedEventArgs e)
	{
		if (webView.CoreWebView2 == null)
		{
			return;
		}
		try
		{
			await webView.CoreWebView2.TrySuspendAsync();
		}
		catch (COMException)
		{
			webView.NavigateToString(string.Empty);
		}
	}
}
