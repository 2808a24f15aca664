/*
 * Hosts a WebView2 browser and reacts to the addresses it starts to load. Page_Loaded creates a
 * browser environment with its user data under AppPaths.AppDataRoot and sets the user agent. Every
 * navigation start is checked against fixed markers. For a sign-in callback, the token and code
 * are cut out of the address and passed to CompleteSignInAsync. Two other markers show a message
 * dialog and then go back. The moduleType given to the constructor only picks the dialog text.
 */
using FluentResults;
using valtara.Business;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Web.WebView2.Core;

namespace App.Views {
	public sealed partial class WebViewPage : Page {
		readonly PageMode moduleType;
		readonly IAsyncOperations asyncOperations = ServiceRegistry.GetHostProvider();
		readonly IBookRepository bookRepository = ServiceRegistry.GetAccountProvider();
		public WebViewPage(PageMode moduleType) {
			this.moduleType = moduleType;
			InitializeComponent();
		}

		async void Page_Loaded(object sender, RoutedEventArgs e) {
			await InitializeBrowserAsync();
		}

		private async Task InitializeBrowserAsync() {
			// CoreWebView2 exists only after the control has been given its environment, so
			// Settings is touched only after EnsureCoreWebView2Async completes.
			CoreWebView2Environment coreWebView2Enviroment = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataRoot, null);
			await Browser.EnsureCoreWebView2Async(coreWebView2Enviroment);
			Browser.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
		}

		void geriButonu(object sender, RoutedEventArgs e) {
			if (NavigationService.CanGoBack) {
				NavigationService.GoBack();
			}
		}

		async void Browser_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e) {
			string address = string.Empty;
			if (e.Uri != null) {
				address = e.Uri.ToString();
			}
			if (address.Contains(CallerCheck.anw(1061097722)) && address.Contains(CallerCheck.anw(1061097706))) {
				string token = string.Empty, code = string.Empty;
				if (address.Contains(CallerCheck.anw(1061097498))) {
					// The address is cut to the text that starts 9 characters past the first
					// marker. The token runs up to the separator, and the code starts 14
					// characters past the separator. If neither separator is present, both stay
					// empty and are still sent.
					address = address.Substring(address.IndexOf(CallerCheck.anw(1061097722)) + 9);
					token = address.Substring(0, address.IndexOf(CallerCheck.anw(1061097498)));
					code = address.Substring(address.IndexOf(CallerCheck.anw(1061097498)) + 14);
				} else if (address.Contains(CallerCheck.anw(1061097525))) {
					address = address.Substring(address.IndexOf(CallerCheck.anw(1061097722)) + 9);
					token = address.Substring(0, address.IndexOf(CallerCheck.anw(1061097525)));
					code = address.Substring(address.IndexOf(CallerCheck.anw(1061097525)) + 10);
				}
				Result result = await asyncOperations.CompleteSignInAsync(token, code);
				if (result.IsSuccess) {
					await bookRepository.UpdateCompanyAsync();
					geriButonu(null, null);
					MainPage mainPage = new MainPage();
					NavigationService.Navigate(mainPage);
				} else {
					// Only the first error is read, and it is cast to Failure, so a failed result
					// must carry a Failure as its first error.
					Failure failure = (Failure)result.Errors[0];
					if (failure.Code == Failure.FailureCode.AuthExpired) {
						await asyncOperations.SetAccessTokenAsync(null);
						asyncOperations.ClearSessionAsync();
						((MainWindow2)Application.Current.MainWindow).NavigateAndShowDialog();
					} else {
						MessageDialog dialog = new MessageDialog {
							Owner = Window.GetWindow(this)
						};
						dialog.SetDetail(failure.UserMessage());
						dialog.ShowDialog();
					}
				}
				// Cookies are deleted after both a successful and a failed sign-in attempt.
				if (sender is WebView2) {
					((WebView2)sender).CoreWebView2.CookieManager.DeleteAllCookies();
				}
			} else if (address.Contains(CallerCheck.anw(1061097508))) {
				MessageDialog dialog = new MessageDialog {
					Owner = (MainWindow2)Application.Current.MainWindow
				};
				if (moduleType == PageMode.tab_allocation_one) {
					dialog.SetDetail(CallerCheck.anw(1061097552));
				} else if (moduleType == PageMode.tab_allocation_two) {
					dialog.SetDetail(CallerCheck.anw(1061097545));
				} else {
					dialog.SetDetail(CallerCheck.anw(1061099410));
				}
				dialog.ShowDialog();
				NavigationService.GoBack();
			} else if (address.Contains(CallerCheck.anw(1061099392))) {
				MessageDialog dialog = new MessageDialog {
					Owner = (MainWindow2)Application.Current.MainWindow
				};
				dialog.SetDetail(CallerCheck.anw(1061099451));
				dialog.ShowDialog();
				NavigationService.GoBack();
			}
		}
	}
}
