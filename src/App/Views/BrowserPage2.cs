/*
 * A page that points its embedded browser at one of two addresses, chosen by the static sign-out
 * flag. It records each navigation start in static fields that every instance shares. Its back
 * handler returns to the previous page, or shows a message when there is none.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;

namespace App.Views {
	public sealed partial class BrowserPage2 : Page {
		IAsyncOperations asyncOperations = ServiceRegistry.GetHostProvider();
		public BrowserPage2() {
			InitializeComponent();
		}

		public static Boolean IsNavigating = false;
		public static string LastUrl = null;
		public static Boolean IsSignInFlow = false;
		public static Boolean IsSignOutFlow = false;
		public static string LastMessage = string.Empty;

		/// <summary>
		/// When IsSignOutFlow is set, IsSignInFlow is cleared before loading. Otherwise
		/// IsNavigating is reset so that NavigationStarting can set it again.
		/// </summary>
		private void egitimSistemiSayfasinaYukle(object sender, RoutedEventArgs e) {
			if (IsSignOutFlow) {
				IsSignInFlow = false;
				Browser.Source = new Uri(CallerCheck.anw(1061106839));
			} else {
				IsNavigating = false;
				Browser.Source = new Uri(CallerCheck.anw(1061106731));
			}
		}

		private void Browser_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e) {
			IsNavigating = true;
			LastUrl = e.Uri;
		}

		private void geriButonu(object sender, RoutedEventArgs e) {
			gerigit();
		}

		void gerigit() {
			if (NavigationService.CanGoBack) {
				NavigationService.GoBack();
			} else {
				MessageBox.Show(CallerCheck.anw(1061112380));
			}
		}
	}
}
