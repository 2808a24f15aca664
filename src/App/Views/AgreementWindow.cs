/*
 * Shows a set of agreements in an embedded WebView2 page and reports the user's choice through
 * DialogResult. The constructor applies translated captions, then starts WebView setup without
 * waiting for it. The HTML is built only once the browser environment, rooted in the app data
 * folder, is ready. Closing the window disposes the browser control.
 */
namespace App.Views {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Microsoft.Web.WebView2.Core;
    using valtara.Business.Consent.Model;

    public sealed partial class AgreementWindow : System.Windows.Window {
        public AgreementWindow(AgreementData[] agreements) {
            InitializeComponent();
            ApplyTexts();
            // InitWebView is async void, so the constructor returns before the page is shown, and
            // any failure in it surfaces on the dispatcher rather than here.
            InitWebView(agreements);
        }

        private void ApplyTexts() {
            Title = StringExtensions.Translate(CallerCheck.anw(1061138711));
            AcceptButton.Content = StringExtensions.Translate(CallerCheck.anw(1061137698));
            CancelButton.Content = StringExtensions.Translate(CallerCheck.anw(1061137526));
        }

        private async void InitWebView(AgreementData[] agreements) {
            string userDataFolder = AppPaths.AppDataRoot;
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
            await this.WebView.EnsureCoreWebView2Async(environment);
            this.ShowAgreements(agreements);
        }

        private void ShowAgreements(AgreementData[] agreements) {
            // The page is built by concatenation: a header formatted with 400 and 1, one formatted
            // entry per agreement from its id and name, then a second pass adding each agreement's
            // id, name and description. An empty array yields only the fixed parts.
            string html = string.Format(CallerCheck.anw(1061111770), 400, 1d);
            html += CallerCheck.anw(1061111587);
            html += CallerCheck.anw(1061111534);
            foreach (AgreementData agreement in agreements) {
                html += string.Format(CallerCheck.anw(1061111401), agreement.agreement_id, agreement.agreement_name);
            }
            html += CallerCheck.anw(1061111210);
            html += CallerCheck.anw(1061111256);
            foreach (AgreementData agreement in agreements) {
                html = html + string.Format(CallerCheck.anw(1061111073), agreement.agreement_id) + agreement.agreement_name + CallerCheck.anw(1061110939) + agreement.agreement_description;
            }
            html += CallerCheck.anw(1061110924);
            // The user agent is set before navigation so the page load uses it.
            this.WebView.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
            this.WebView.CoreWebView2.NavigateToString(html);
        }

        private void OnCancelClick(object sender, RoutedEventArgs e) {
            // Setting DialogResult on a window opened with ShowDialog closes it and returns this
            // value to the caller.
            DialogResult = false;
        }

        private void OnAcceptClick(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }

        private void OnWindowClosing(object sender, CancelEventArgs e) {
            this.WebView.Dispose();
        }
    }
}
