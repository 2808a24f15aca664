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
			// Browser data lives under the app data folder, so cookies persist between runs until
			// cleared below.
			CoreWebView2Environment coreWebView2Enviroment = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataRoot, null);
			await Browser.EnsureCoreWebView2Async(coreWebView2Enviroment);
			// User agent is replaced with the base folder name for every request from this
			// browser.
			Browser.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
		}

		void geriButonu(object sender, RoutedEventArgs e) {
			if (NavigationService.CanGoBack) {
				NavigationService.GoBack();
			}
		}

		async void Browser_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e) {
			string mailIm = string.Empty;
			if (e.Uri != null) {
				mailIm = e.Uri.ToString();
			}
			// Only redirect addresses carrying both markers complete sign-in; the two values sit
			// between fixed markers.
			if (mailIm.Contains(CallerCheck.anw(1061097722)) && mailIm.Contains(CallerCheck.anw(1061097706))) {
				string privilegesicle = string.Empty, codesube = string.Empty;
				if (mailIm.Contains(CallerCheck.anw(1061097498))) {
					// The 9, 14 and 10 offsets skip the marker text, so they must change if the
					// markers change.
					mailIm = mailIm.Substring(mailIm.IndexOf(CallerCheck.anw(1061097722)) + 9);
					privilegesicle = mailIm.Substring(0, mailIm.IndexOf(CallerCheck.anw(1061097498)));
					codesube = mailIm.Substring(mailIm.IndexOf(CallerCheck.anw(1061097498)) + 14);
				} else if (mailIm.Contains(CallerCheck.anw(1061097525))) {
					mailIm = mailIm.Substring(mailIm.IndexOf(CallerCheck.anw(1061097722)) + 9);
					privilegesicle = mailIm.Substring(0, mailIm.IndexOf(CallerCheck.anw(1061097525)));
					codesube = mailIm.Substring(mailIm.IndexOf(CallerCheck.anw(1061097525)) + 10);
				}
				// If neither separator is present, both values stay empty and are still sent.
				Result result = await asyncOperations.CompleteSignInAsync(privilegesicle, codesube);
				if (result.IsSuccess) {
					await bookRepository.UpdateCompanyAsync();
					// Steps back, then pushes a fresh MainPage so the signed-in data shows.
					geriButonu(null, null);
					MainPage tempo = new MainPage();
					NavigationService.Navigate(tempo);
				} else {
					Failure failure = (Failure)result.Errors[0];
					// Auth failures clear the token and session and hand off to the main window;
					// other failures show their message.
					if (failure.Code == Failure.FailureCode.AuthExpired) {
						await asyncOperations.SetAccessTokenAsync(null);
						asyncOperations.ClearSessionAsync();
						((MainWindow2)Application.Current.MainWindow).NavigateAndShowDialog();
					} else {
						MessageDialog muh = new MessageDialog {
							Owner = Window.GetWindow(this)
						};
						muh.SetDetail(failure.UserMessage());
						muh.ShowDialog();
					}
				}
				// Cookies are cleared after every sign-in attempt, success or failure, so the next
				// attempt starts fresh.
				if (sender is WebView2) {
					((WebView2)sender).CoreWebView2.CookieManager.DeleteAllCookies();
				}
			} else if (mailIm.Contains(CallerCheck.anw(1061097508))) {
				MessageDialog hata = new MessageDialog {
					Owner = (MainWindow2)Application.Current.MainWindow
				};
				// Each page mode gets its own access-request message.
				if (moduleType == PageMode.tab_allocation_one) {
					hata.SetDetail(CallerCheck.anw(1061097552));
				} else if (moduleType == PageMode.tab_allocation_two) {
					hata.SetDetail(CallerCheck.anw(1061097545));
				} else {
					hata.SetDetail(CallerCheck.anw(1061099410));
				}
				hata.ShowDialog();
				// Runs after the modal closes, returning to the page that opened the browser.
				NavigationService.GoBack();
			} else if (mailIm.Contains(CallerCheck.anw(1061099392))) {
				MessageDialog hata = new MessageDialog {
					Owner = (MainWindow2)Application.Current.MainWindow
				};
				hata.SetDetail(CallerCheck.anw(1061099451));
				hata.ShowDialog();
				NavigationService.GoBack();
			}
		}
	}
}
