/*
 * Shows caller-supplied content in a WPF window's WebView2 control. The content must parse as a
 * URI, then is wrapped between two fetched strings and loaded as HTML. On unload, the browser core
 * is suspended and the control disposed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Web.WebView2.Core;

namespace App.Views;

public sealed partial class WebViewWindow : Window
{
	public WebViewWindow(string title = "")
	{
		InitializeComponent();
		if (!title.IsEmpty())
		{
			base.Title = title;
		}
	}

	public void NavigateTo(string content)
	{
		// The Uri constructor throws on text that isn't an absolute URI, which rejects it before
		// any loading starts.
		new Uri(content);
		LoadContent(content);
	}

	private async void LoadContent(string content)
	{
		string userDataFolder = AppPaths.AppDataRoot;
		CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
		await WebView.EnsureCoreWebView2Async(environment);
		string html = CallerCheck.anw(1061149580) + content + CallerCheck.anw(1061149452);
		WebView.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
		WebView.NavigateToString(html);
	}

	private async void OnUnloaded(object sender, RoutedEventArgs e)
	{
		try
		{
			if (WebView.CoreWebView2 != null)
			{
				await WebView.CoreWebView2.TrySuspendAsync();
			}
		}
		catch (COMException)
		{
			// If suspending fails, the page is blanked instead before the control is disposed.
			WebView.NavigateToString(string.Empty);
		}
		WebView.Dispose();
	}
}
