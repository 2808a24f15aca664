/*
 * Runs a sign-in page with two panels: a landing panel with a language toggle and links, and a
 * credentials panel. A sign-in goes through the host provider. On success it refreshes the account
 * provider's company data, clears the static result fields on WebConsentPage, and navigates to
 * MainPage. A failure is branched by its code into a message dialog, an update check, a
 * password-change web page, one delayed retry, or a temp-token sign-in. On load the page reads and
 * clears what WebConsentPage left in those static fields, then resumes a session or temp-token
 * sign-in, forces an update check, or shows a message.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using valtara.Business;
using valtara.Business.User.Model;
using WPFCustomMessageBox;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for LoginPage.xaml
    /// </summary>
    public sealed partial class LoginPage : Page
    {
        public static bool ShowDebugInfo;
        /// <summary>
        /// Only the first code-111 failure in this page instance triggers an automatic retry. It is
        /// incremented once and not reset here, so later code-111 failures show a message that
        /// includes this count instead.
        /// </summary>
        private int serverTimeRetryCount;
        /// <summary>
        /// Counts clicks on the version button. The third click runs the reset sequence in
        /// OnVersionClick and sets it back to zero.
        /// </summary>
        private int versionClickCount;
        private IAsyncOperations hostProvider = ServiceRegistry.GetHostProvider();
        private IBookRepository accountProvider = ServiceRegistry.GetAccountProvider();
        /// <summary>
        /// One progress window is shared by SetBusy, FetchVersion, OnHelpLinkClick,
        /// SignInWithSession and HandleTempToken. Each of them sets Owner to this page's window
        /// before Show.
        /// </summary>
        private ProgressDialog progressDialog = new ProgressDialog();
        private SchemaMigrator pkApi = ServiceLocator.GetPkApi();

        public LoginPage()
        {
            // InitializeComponent must run first, because it creates the named controls that
            // InitializePage and UpdateTexts assign to.
            InitializeComponent();
            InitializePage();
            AppUtilities.EnsureRegistryId();
        }

        private void InitializePage()
        {
            // Fills every text, then shows the landing panel and hides the credentials panel. When
            // a current user exists, the language highlight is set from its mode, with mode 0
            // selecting the left side.
            UpdateTexts();

            this.LoginPanel.Visibility = Visibility.Visible;
            this.SecondaryPanel.Visibility = Visibility.Collapsed;

            // With no current user, no highlight is applied, and the borders keep whatever the
            // markup gives them.
            if (this.hostProvider.GetCurrentUser() != null)
            {
                int languageMode = this.hostProvider.GetCurrentUser().LanguageMode;
                this.SetLanguageHighlight(languageMode == 0);
            }

            UpdateTexts();
            // The call is async void and is not awaited, so the constructor returns before the
            // non-forced update check completes.
            this.CheckAutoUpdateAsync(false);
        }

        private void UpdateTexts()
        {
            // Each text is fetched through CallerCheck.GetString and passed through Translate.
            // Calling this method again after a language change therefore re-reads every label in
            // the new mode.
            ShowLoginButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061141301));
            OpenRegisterButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061134771));

            HeaderText.Text = StringExtensions.Translate(CallerCheck.GetString(1061141495));
            SubHeaderText.Text = StringExtensions.Translate(CallerCheck.GetString(1061141273));
            NoteText.Text = StringExtensions.Translate(CallerCheck.GetString(1061141422));
            FooterText.Text = StringExtensions.Translate(CallerCheck.GetString(1061141487));

            SignInButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061141434));
            BackButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061137429));

            TitleText.Text = StringExtensions.Translate(CallerCheck.GetString(1061134882));
            CaptionText.Text = StringExtensions.Translate(CallerCheck.GetString(1061142489));

            SupportButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061135669));
            HelpLinkButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061135663));

            // The appended suffix is not translated, so both labels end with the same fixed text
            // in either language.
            UsernameLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061139991)) + CallerCheck.GetString(1061111871);
            PasswordLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061142335)) + CallerCheck.GetString(1061111871);

            // Stable builds show a fixed prefix before the version. Other builds show the bare
            // AppVersion.
            if (AppPaths.IsStableBuild) VersionButton.Content = CallerCheck.GetString(1061111846) + AppPaths.AppVersion;
            else VersionButton.Content = AppPaths.AppVersion;
        }

        #region EventHandler
        #region Loaded, Unloaded
        private void OnShowLoginClick(object sender, RoutedEventArgs e)
        {
            // Swaps to the credentials panel and puts the keyboard focus in the username box.
            this.LoginPanel.Visibility = Visibility.Collapsed;
            this.SecondaryPanel.Visibility = Visibility.Visible;
            this.UsernameBox.Focus();
        }

        private void OnRegisterLinkClick(object sender, RoutedEventArgs e)
        {
            // All four link handlers set the same ConsentVersion and differ only in ApplicationId.
            // Whatever the consent page produces comes back through WebConsentPage's static
            // fields, which OnLoaded reads when this page is shown again.
            WebConsentPage consentPage = new WebConsentPage();
            consentPage.ConsentVersion = CallerCheck.GetString(1061111894);
            consentPage.ApplicationId = CallerCheck.GetString(1061111898);
            this.NavigationService.Navigate(consentPage);
        }

        private void OnForgotLinkClick(object sender, RoutedEventArgs e)
        {
            WebConsentPage consentPage = new WebConsentPage();
            consentPage.ConsentVersion = CallerCheck.GetString(1061111894);
            consentPage.ApplicationId = CallerCheck.GetString(1061111883);
            this.NavigationService.Navigate(consentPage);
        }

        private void OnPrivacyLinkClick(object sender, RoutedEventArgs e)
        {
            WebConsentPage consentPage = new WebConsentPage();
            consentPage.ConsentVersion = CallerCheck.GetString(1061111894);
            consentPage.ApplicationId = CallerCheck.GetString(1061111920);
            this.NavigationService.Navigate(consentPage);
        }

        private void OnTermsLinkClick(object sender, RoutedEventArgs e)
        {
            WebConsentPage consentPage = new WebConsentPage();
            consentPage.ConsentVersion = CallerCheck.GetString(1061111894);
            consentPage.ApplicationId = CallerCheck.GetString(1061111908);
            this.NavigationService.Navigate(consentPage);
        }

        private void OnOpenRegisterClick(object sender, RoutedEventArgs e)
        {
            // The registration flow uses ConsentPage with no properties set, unlike the four link
            // handlers above.
            ConsentPage registerPage = new ConsentPage();
            this.NavigationService.Navigate(registerPage);
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            // Clears both credentials and returns to the landing panel. CompleteLogin reuses this
            // method, so entered credentials do not stay on the page after a successful sign-in.
            this.UsernameBox.Text = string.Empty;
            this.PasswordBox.Password = string.Empty;

            this.LoginPanel.Visibility = Visibility.Visible;
            this.SecondaryPanel.Visibility = Visibility.Collapsed;
        }

        private async void OnSignInClick(object sender, RoutedEventArgs e)
        {
            // Disables SignInButton and shows the progress window before the network call. The
            // Enter-key handlers check IsEnabled, so a second submit cannot start while this one
            // runs.
            this.SetBusy(true);
            this.progressDialog.SetMessage(StringExtensions.Translate(CallerCheck.GetString(1061141401)));

            var loginResult = await this.hostProvider.SignInAsync(this.UsernameBox.Text, this.PasswordBox.Password);

            if (loginResult.IsSuccess)
            {
                // The company data is refreshed before CompleteLogin, so MainPage is created after
                // it has loaded.
                await this.accountProvider.UpdateCompanyAsync();

                this.SetBusy(false);
                this.CompleteLogin();
            }
            else
            {
                this.SetBusy(false);

                // Only Errors[0] is inspected. It is cast directly to Failure.
                Failure failure = (Failure)loginResult.Errors[0];
                if (failure.Code == Failure.FailureCode.AuthExpired)
                {
                    // On AuthExpired the access token is set to null before the main window's
                    // NavigateAndShowDialog runs.
                    await this.hostProvider.SetAccessTokenAsync(null);
                    this.hostProvider.GetCurrentUser();
                    ((MainWindow2)Application.Current.MainWindow).NavigateAndShowDialog();
                }
                else
                {
                    // The as-cast yields null when the first error is not a
                    // PayloadFailure<UserLoginModel>. In that case the else branch shows the
                    // failure's generic UserMessage through ShowFailure.
                    PayloadFailure<UserLoginModel> loginFailure = loginResult.Errors[0] as PayloadFailure<UserLoginModel>;
                    if (loginFailure != null)
                    {
                        MessageDialog messageDialog = new MessageDialog();
                        messageDialog.Owner = Window.GetWindow(this);

                        if (loginFailure.Code == 8)
                        {
                            messageDialog.SetDetail(StringExtensions.Translate(CallerCheck.GetString(1061140030)));
                            messageDialog.ShowDialog();
                        }
                        else if (loginFailure.Code == Failure.FailureCode.UpdateRequired) //需強制更新
                        {
                            // This code shows no dialog here. It starts a forced update check,
                            // which may open a RestartPrompt.
                            this.CheckAutoUpdateAsync(true);
                        }
                        else if (loginFailure.Code == 12)
                        {
                            // This branch uses a two-argument MessageDialog. It continues only
                            // when ShowDialog returns true and the first choice (Choice 0) was
                            // picked.
                            MessageDialog confirmDialog = new MessageDialog(CallerCheck.GetString(1061112309), StringExtensions.Translate(CallerCheck.GetString(1061141353)));
                            bool? dialogResult = confirmDialog.ShowDialog();
                            if (dialogResult == true && confirmDialog.Choice == 0)
                            {
                                string tempToken = loginFailure.GetPayload().TempToken;

                                // string.Format fills the template's placeholders in order with
                                // the payload's temp token, a fixed string, the app version and
                                // another fixed string.
                                string changePasswordUrl = string.Format(CallerCheck.GetString(1061112082), tempToken, CallerCheck.GetString(1061145209), AppPaths.AppVersion, CallerCheck.GetString(1061146212));

                                WebViewPage2 webViewPage = new WebViewPage2(StringExtensions.Translate(CallerCheck.GetString(1061141027)));
                                // OpenRawUrlAsync is not awaited, so navigation to the web page
                                // happens while it is still loading.
                                webViewPage.OpenRawUrlAsync(AppPaths.ServerDataRoot, changePasswordUrl);
                                this.NavigationService.Navigate(webViewPage);
                            }
                        }
                        else if (loginFailure.Code == 6 || loginFailure.Code == 7)
                        {
                            // Codes 6 and 7 share one translated message.
                            messageDialog.SetDetail(StringExtensions.Translate(CallerCheck.GetString(1061135586)));
                            messageDialog.ShowDialog();
                        }
                        else if (loginFailure.Code == 111)
                        {
                            if (this.serverTimeRetryCount == 0)
                            {
                                // For example, the first code-111 failure moves the count from 0
                                // to 1, waits, and signs in again. A second code-111 failure lands
                                // in the else branch and reports the count 1 with the server's
                                // message.
                                this.serverTimeRetryCount++;

                                string serverTimeStamp = loginFailure.GetPayload().ServerTimeStamp;
                                // When the payload has no timestamp, the count is still used up,
                                // and no retry or message follows.
                                if (!serverTimeStamp.IsEmpty())
                                {
                                    await AppUtilities.DelayForNumberAsync(serverTimeStamp);
                                    // The retry re-enters this method with SignInButton as sender.
                                    // It is not awaited, and it runs SetBusy(true) again with the
                                    // same credentials.
                                    this.OnSignInClick(this.SignInButton, null);
                                }
                            }
                            else
                            {
                                string errorMessage = string.Format(CallerCheck.GetString(1061112105), this.serverTimeRetryCount, loginFailure.Message);
                                messageDialog.SetDetail(errorMessage);
                                messageDialog.ShowDialog();
                            }
                        }
                        else if (loginFailure.Code == 973)
                        {
                            // The temp token and email from the payload go to HandleTempToken.
                            // OnLoaded follows the same path when WebConsentPage reports code 973.
                            string tempToken = loginFailure.GetPayload().TempToken;
                            string userEmail = loginFailure.GetPayload().UserEmail;
                            this.HandleTempToken(tempToken, userEmail);
                        }
                        else
                        {
                            // Any other code shows the failure's own UserMessage.
                            messageDialog.SetDetail(loginFailure.UserMessage());
                            messageDialog.ShowDialog();
                        }
                    }
                    else
                    {
                        this.ShowFailure(failure);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the file store for update information, passing forceUpdate through. A RestartPrompt
        /// appears only when the call succeeds, returns a non-null value, and IsVersionAbove is
        /// true for its UWPAutoUpdateAppVer. An unsuccessful result shows nothing. The method is
        /// async void, so callers cannot await it.
        /// </summary>
        public async void CheckAutoUpdateAsync(bool forceUpdate)
        {
            var updateResult = await ServiceRegistry.GetFileStore().CheckForUpdateAsync(forceUpdate);
            if (updateResult.IsSuccess)
            {
                var latestVersion = updateResult.Value;
                if (latestVersion != null)
                {
                    if (AppUtilities.IsVersionAbove(latestVersion.UWPAutoUpdateAppVer))
                    {
                        RestartPrompt restartPrompt = new RestartPrompt();
                        // The need-update flag and the download URL from the same response are
                        // handed to ConfirmAndExit.
                        restartPrompt.ConfirmAndExit(latestVersion.UWPNeedUpdateApp, latestVersion.UWPAutoUpdateAppUrl);
                    }
                }
            }
        }

        private void ShowFailure(Failure failure)
        {
            // A null failure shows nothing.
            if (failure == null)
                return;

            MessageDialog messageDialog = new MessageDialog();
            messageDialog.Owner = Window.GetWindow(this);
            messageDialog.SetDetail(failure.UserMessage());
            messageDialog.ShowDialog();
        }

        /// <summary>
        /// SetBusy(true) disables sign-in and shows the shared progress window over this page's
        /// window. SetBusy(false) re-enables the button and closes that window.
        /// </summary>
        private void SetBusy(bool isBusy)
        {
            if (isBusy)
            {
                this.SignInButton.IsEnabled = false;
                this.progressDialog.Owner = Window.GetWindow(this);
                this.progressDialog.Show();
                return;
            }

            this.SignInButton.IsEnabled = true;
            this.progressDialog.Close();
        }

        private void CompleteLogin()
        {
            // Passing nulls to OnBackClick is fine, because that handler ignores its arguments.
            this.OnBackClick(null, null);

            ((MainApplication)Application.Current).Core.ScheduleRefresh();
            // These are the empty values OnLoaded treats as "nothing to do": RetryCount -1 and the
            // other fields null. Resetting them keeps a later LoginPage from acting on a stale
            // consent result.
            WebConsentPage.RetryCount = -1;
            WebConsentPage.CurrentTitle = null;
            WebConsentPage.LastUrl = null;
            WebConsentPage.ErrorText = null;
            WebConsentPage.ResultMessage = null;

            // A new MainPage instance is created for every completed sign-in.
            MainPage mainPage = new MainPage();
            this.NavigationService.Navigate(mainPage);
        }
        #endregion

        #region Mouse, Keyboard Event
        private void OnPasswordKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter in the password box submits only while no sign-in is in progress.
                if (this.SignInButton.IsEnabled == true)
                {
                    this.OnSignInClick(null, null);
                }
            }
        }

        private void OnUsernameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter in the username box also needs a non-empty password, so it does not submit
                // with a blank field.
                if (this.SignInButton.IsEnabled == true && !this.PasswordBox.Password.IsEmpty())
                {
                    this.OnSignInClick(null, null);
                }
            }
        }

        /// <summary>
        /// Toggles the language mode between 0 and 1 and reloads the texts in that language. The
        /// texts are refreshed even when settings are null, but then nothing is toggled.
        /// </summary>
        private void OnLanguageMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.hostProvider.GetCurrentUser() != null)
            {
                if (this.hostProvider.GetCurrentUser().LanguageMode == 0)
                {
                    // SetLanguageModeAsync is not awaited before the texts are cleared and
                    // reloaded.
                    this.hostProvider.SetLanguageModeAsync(1);
                    // The language manager reloads its texts from the saved mode before the texts
                    // are read again.
                    ServiceRegistry.GetLanguageManager().ClearText();
                    this.SetLanguageHighlight(false);
                }
                else
                {
                    this.hostProvider.SetLanguageModeAsync(0);
                    ServiceRegistry.GetLanguageManager().ClearText();
                    this.SetLanguageHighlight(true);
                }
            }

            // Runs whether or not a mode was toggled.
            UpdateTexts();
        }

        private void SetLanguageHighlight(bool isLeftSelected)
        {
            // The selected side gets the themed resource brush as its background and border, with
            // white text. The other side gets transparent background and border, with text in the
            // resource brush. For example, mode 0 passes true here and highlights the left side.
            if (isLeftSelected)
            {
                this.LeftLanguageBorder.Background = (Brush)Application.Current.Resources[CallerCheck.GetString(1061143089)];
                this.LeftLanguageBorder.BorderBrush = (Brush)Application.Current.Resources[CallerCheck.GetString(1061143089)];
                this.LeftLanguageText.Foreground = new SolidColorBrush(Colors.White);

                this.RightLanguageBorder.Background = new SolidColorBrush(Colors.Transparent);
                this.RightLanguageBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
                this.RightLanguageText.Foreground = (Brush)Application.Current.Resources[CallerCheck.GetString(1061143089)];
            }
            else
            {
                this.LeftLanguageBorder.Background = new SolidColorBrush(Colors.Transparent);
                this.LeftLanguageBorder.BorderBrush = new SolidColorBrush(Colors.Transparent);
                this.LeftLanguageText.Foreground = (Brush)Application.Current.Resources[CallerCheck.GetString(1061143089)];

                this.RightLanguageBorder.Background = (Brush)Application.Current.Resources[CallerCheck.GetString(1061143089)];
                this.RightLanguageBorder.BorderBrush = (Brush)Application.Current.Resources[CallerCheck.GetString(1061143089)];
                this.RightLanguageText.Foreground = new SolidColorBrush(Colors.White);
            }
        }

        #region Others
        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            // The help URL is ServerApiRoot with a fixed path appended. OpenUrlAsync is not
            // awaited before navigation.
            WebViewPage2 helpPage = new WebViewPage2(StringExtensions.Translate(CallerCheck.GetString(1061134882)));
            helpPage.OpenUrlAsync(AppPaths.ServerApiRoot + CallerCheck.GetString(1061146121), string.Empty);
            this.NavigationService.Navigate(helpPage);
        }

        private async void OnSupportClick(object sender, RoutedEventArgs e)
        {
            // Delegates to FetchVersion without awaiting it, since both methods are async void.
            this.FetchVersion();
        }

        private async void FetchVersion()
        {
            try
            {
                // The finally block closes the progress window even if UpgradeAsync throws.
                this.progressDialog.Owner = Window.GetWindow(this);
                this.progressDialog.Show();

                this.progressDialog.SetMessage(StringExtensions.Translate(CallerCheck.GetString(1061141809)));

                // At most two attempts are made, and the loop stops at the first one after which
                // Exists returns true. If the first attempt leaves Exists false, a second follows.
                // The loop then ends whatever the outcome.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    // The local database is brought up to date; the attempt counts once its file exists.
                    await this.pkApi.UpgradeAsync();
                    bool succeeded = this.pkApi.Exists();
                    if (succeeded)
                    {
                        break;
                    }
                }
            }
            finally
            {
                this.progressDialog.Close();
            }
        }

        private async void OnHelpLinkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.progressDialog.Owner = Window.GetWindow(this);
                this.progressDialog.Show();

                this.progressDialog.SetMessage(StringExtensions.Translate(CallerCheck.GetString(1061141874)));

                // Requests a session token with an empty argument. On success that token goes to
                // SignInWithSession. On failure the first error is shown through ShowFailure.
                var tokenResult = await this.hostProvider.GetSessionTokenAsync(string.Empty);
                if (tokenResult.IsSuccess)
                {
                    this.SignInWithSession(tokenResult.Value);
                }
                else
                {
                    this.ShowFailure((Failure)tokenResult.Errors[0]);
                }
            }
            catch
            {
            }
            finally
            {
                this.progressDialog.Close();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Read as used here, CurrentTitle holds a session token, RetryCount a result code,
            // LastUrl a temp token and ErrorText a user email.
            string sessionToken = WebConsentPage.CurrentTitle;
            int resultCode = WebConsentPage.RetryCount;
            string tempToken = WebConsentPage.LastUrl;
            string userEmail = WebConsentPage.ErrorText;
            string resultMessage = WebConsentPage.ResultMessage;

            // All five fields are reset right after being read, so each consent result is acted on
            // only once, even if this page loads again.
            WebConsentPage.CurrentTitle = null;
            WebConsentPage.RetryCount = -1;
            WebConsentPage.LastUrl = null;
            WebConsentPage.ErrorText = null;
            WebConsentPage.ResultMessage = null;
            ((MainWindow2)Application.Current.MainWindow).SetTheme(TextColorScheme.BLACK);

            // Only the first matching case runs, in this priority: session token, then code 973
            // with a temp token, then code 888, then a message. For example, RetryCount 973 with a
            // null LastUrl skips the second case and falls through to the message check.
            if (!string.IsNullOrEmpty(sessionToken))
            {
                // SetBusy(true) is balanced by the SetBusy(false) in SignInWithSession's finally
                // block.
                this.SetBusy(true);
                this.progressDialog.SetMessage(StringExtensions.Translate(CallerCheck.GetString(1061113751)));
                this.SignInWithSession(sessionToken);
            }
            else if (resultCode == 973 && !string.IsNullOrEmpty(tempToken))
            {
                this.HandleTempToken(tempToken, userEmail);
            }
            else if (resultCode == 888)
            {
                //強制更新
                this.CheckAutoUpdateAsync(true);
            }
            else if (!string.IsNullOrEmpty(resultMessage))
            {
                MessageDialog messageDialog = new MessageDialog();
                messageDialog.Owner = Window.GetWindow(this);
                messageDialog.SetDetail(resultMessage);
                messageDialog.ShowDialog();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The main window may be null while unloading. The check avoids calling SetTheme on it
            // in that case.
            MainWindow2 mainWindow = (MainWindow2)Application.Current.MainWindow;
            if (mainWindow != null)
            {
                mainWindow.SetTheme(TextColorScheme.WHITE);
            }
        }

        private async void OnVersionClick(object sender, RoutedEventArgs e)
        {
            // Clicks 1 and 2 only count. Click 3 resets the counter and runs the sequence, so six
            // clicks run it twice.
            this.versionClickCount++;
            if (this.versionClickCount <= 2)
            {
                return;
            }

            this.versionClickCount = 0;

            try
            {
                // Any exception in this block is caught by the outer catch. Later steps are then
                // skipped, and the final dialog does not appear.
                this.pkApi.Run();

                try
                {
                    // Delete is recursive. If it throws, for example because the directory is
                    // missing, CreateDirectory is skipped too, since both sit in one try block
                    // whose catch is empty.
                    Directory.Delete(AppPaths.GetFallbackPath(), true);
                    Directory.CreateDirectory(AppPaths.GetFallbackPath());
                }
                catch
                {
                }

                // Registration is awaited before the cached key is reset.
                await DeviceIdentity.GetInstance().RegisterAsync();
                DeviceIdentity.ResetCachedKey();

                MessageDialog messageDialog = new MessageDialog(CallerCheck.GetString(1061112154), CallerCheck.GetString(1061112184));
                messageDialog.Owner = Window.GetWindow(this);
                messageDialog.ShowDialog();
            }
            catch
            {
            }
        }

        private async void SignInWithSession(string sessionToken)
        {
            // Shows the progress window itself, so it works both from OnLoaded, which already
            // called SetBusy(true), and from OnHelpLinkClick.
            this.progressDialog.Owner = Window.GetWindow(this);
            this.progressDialog.Show();
            this.progressDialog.SetMessage(StringExtensions.Translate(CallerCheck.GetString(1061113751)));

            try
            {
                var sessionResult = await this.hostProvider.SignInWithSessionAsync(sessionToken);
                if (sessionResult.IsSuccess)
                {
                    // The success path matches OnSignInClick: it refreshes company data and then
                    // runs CompleteLogin.
                    await this.accountProvider.UpdateCompanyAsync();

                    this.progressDialog.Close();
                    this.SetBusy(false);
                    this.CompleteLogin();
                }
                else
                {
                    // Only AuthExpired is acted on. Other failure codes end silently, and the
                    // finally block clears the busy state.
                    Failure failure = (Failure)sessionResult.Errors[0];
                    if (failure.Code == Failure.FailureCode.AuthExpired)
                    {
                        await this.hostProvider.SetAccessTokenAsync(null);
                        this.hostProvider.GetCurrentUser();
                        ((MainWindow2)Application.Current.MainWindow).NavigateAndShowDialog();
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs in every case, so the sign-in button is re-enabled even after an exception.
                this.progressDialog.Close();
                this.SetBusy(false);
            }
        }
        #endregion

        #region private void HandleTempToken(string tempToken, string userEmail)
        private async void HandleTempToken(string tempToken, string userEmail)
        {
            try
            {
                this.progressDialog.Owner = Window.GetWindow(this);
                this.progressDialog.Show();
                this.progressDialog.SetMessage(StringExtensions.Translate(CallerCheck.GetString(1061141809)));

                // A successful temp-token sign-in refreshes the company data and then opens
                // ChangePasswordDialog with the same token and email.
                var tokenResult = await this.hostProvider.SignInWithTempTokenAsync(tempToken);
                if (tokenResult.IsSuccess)
                {
                    await this.accountProvider.UpdateCompanyAsync();

                    ChangePasswordDialog changePasswordDialog = new ChangePasswordDialog(tempToken, userEmail);
                    bool? dialogResult = changePasswordDialog.ShowDialog();
                    // Navigation to MainPage happens only when the dialog returns true and its
                    // Choice is 0. Otherwise only the busy state is cleared, and the page stays
                    // where it is.
                    if (dialogResult == true && changePasswordDialog.Choice == 0)
                    {
                        this.progressDialog.Close();
                        this.SetBusy(false);
                        this.CompleteLogin();
                    }
                    else
                    {
                        this.SetBusy(false);
                    }
                }
                else
                {
                    this.progressDialog.Close();
                    this.SetBusy(false);

                    Failure failure = (Failure)tokenResult.Errors[0];
                    // As in the other sign-in paths, AuthExpired clears the access token and calls
                    // NavigateAndShowDialog. Other failure codes show no message.
                    if (failure.Code == Failure.FailureCode.AuthExpired)
                    {
                        await this.hostProvider.SetAccessTokenAsync(null);
                        this.hostProvider.GetCurrentUser();
                        ((MainWindow2)Application.Current.MainWindow).NavigateAndShowDialog();
                    }
                }
            }
            catch
            {
            }
            finally
            {
                this.progressDialog.Close();
                this.SetBusy(false);
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
