/*
 * Runs a modal verification-code dialog whose behaviour is chosen by a DialogMode passed to either
 * constructor. ApplyMode sets up the panels and, for some modes, requests a code at once through
 * SendCode while a ten-minute expiry countdown runs. The RequestCodeButton path adds a one-minute
 * cooldown before another request can be made. Submitting passes the typed digits to the
 * IAsyncOperations service call picked by mode, records results in the public fields, and sets
 * DialogResult so the caller can read them after ShowDialog returns. Service failures go through
 * ShowFailure, which shows a message dialog and may close the window or clear the input.
 */
using FluentResults;
using valtara.Business;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace App.Views
{
    public sealed partial class VerificationWindow : Window
    {
        /// <summary>
        /// Set only by the three-argument constructor; the fallback mode passes it as the first
        /// argument of VerifyTwoFactorAsync and ResendPasscodeAsync.
        /// </summary>
        private string identifier;
        /// <summary>
        /// Built by MaskEmail in the one-argument constructor or supplied ready-made by the caller;
        /// ApplyMode appends it to MaskedEmailText.
        /// </summary>
        private string maskedEmail;

        private DialogMode mode;

        /// <summary>
        /// Set only by a successful VerifyTwoFactorAsync in the fallback mode.
        /// </summary>
        public string verifiedToken;
        /// <summary>
        /// Filled from the first Failure of a failed call, including failures that still end with
        /// DialogResult true (code 5 in the first two modes, code 3 in the fallback), so callers
        /// may need to read it after a success too.
        /// </summary>
        public string errorMessage;
        public int errorCode;
        /// <summary>
        /// Set only in the AD_SOYAD and TELEFON modes, after SetEnable2FAAsync completes.
        /// </summary>
        public bool isVerified;
        /// <summary>
        /// Set only in FCM_G_T mode, to the raw text of CodeTextBox; no service call checks it.
        /// </summary>
        public string newEmail;
        /// <summary>
        /// The field initializer runs for both constructors, so the three-argument constructor,
        /// which never assigns operations, still has a provider.
        /// </summary>
        private IAsyncOperations operations = ServiceRegistry.GetHostProvider();

        private DispatcherTimer expiryTimer;
        /// <summary>
        /// SubmitButton_Click and ShowFailure read this to decide whether the code has expired.
        /// </summary>
        private TimeSpan expiryRemaining;

        private DispatcherTimer resendTimer;
        private TimeSpan resendRemaining;

        public VerificationWindow(DialogMode mode)

        {

            operations = ServiceRegistry.GetHostProvider();

            // InitializeComponent must run before ApplyMode, which writes to the named controls it
            // creates. maskedEmail is also set first because ApplyMode copies it into
            // MaskedEmailText.
            InitializeComponent();

            this.mode = mode;

            maskedEmail = MaskEmail(operations.GetCurrentUser().Email);

            ApplyMode();

        }

        public VerificationWindow(DialogMode mode, string identifier, string maskedEmail)

        {

            InitializeComponent();

            this.mode = mode;

            this.identifier = identifier;

            this.maskedEmail = maskedEmail;

            ApplyMode();

        }

        /// <summary>
        /// AD_SOYAD starts on the email panel and sends nothing until ResendButton is clicked.
        /// TELEFON and FCM_G_T request a code at once. Any other mode only starts the countdown,
        /// with no request made here. The texts at the end are set in every mode.
        /// </summary>
        private void ApplyMode()

        {

            if (mode == DialogMode.AD_SOYAD)

            {

                TitleText.Text = StringExtensions.Translate(CallerCheck.anw(1061136051));

                SubmitButton.Content = StringExtensions.Translate(CallerCheck.anw(1061137752));

                EmailPanelGrid.Visibility    = Visibility.Visible;

                CodePanelGrid.Visibility           = Visibility.Hidden;

                ResendPanel.Visibility           = Visibility.Hidden;

                ResendButton.Visibility            = Visibility.Visible;

                SubmitButton.Visibility          = Visibility.Hidden;

            }

            else if (mode == DialogMode.TELEFON)

            {

                TitleText.Text = StringExtensions.Translate(CallerCheck.anw(1061134416));

                SubmitButton.Content = StringExtensions.Translate(CallerCheck.anw(1061134370));

                EmailPanelGrid.Visibility    = Visibility.Hidden;

                CodePanelGrid.Visibility         = Visibility.Visible;

                ResendPanel.Visibility       = Visibility.Visible;

                ResendButton.Visibility          = Visibility.Hidden;

                SubmitButton.Visibility      = Visibility.Visible;

                CodeTextBox.Focus();

                // SendCode is async void, so it returns at its first await and the countdown below
                // starts while the request is still in flight.
                SendCode();

                StartExpiryTimer();

            }

            else if (mode == DialogMode.FCM_G_T)

            {

                TitleText.Text = StringExtensions.Translate(CallerCheck.anw(1061140310));

                SubmitButton.Content = StringExtensions.Translate(CallerCheck.anw(1061140778));

                EmailPanelGrid.Visibility   = Visibility.Hidden;

                CodePanelGrid.Visibility        = Visibility.Visible;

                ResendPanel.Visibility      = Visibility.Visible;

                ResendButton.Visibility         = Visibility.Hidden;

                SubmitButton.Visibility     = Visibility.Visible;

                CodeTextBox.Focus();

                SendCode();

                StartExpiryTimer();

            }

            else

            {

                TitleText.Text = StringExtensions.Translate(CallerCheck.anw(1061140310));

                SubmitButton.Content = StringExtensions.Translate(CallerCheck.anw(1061140778));

                EmailPanelGrid.Visibility   = Visibility.Hidden;

                CodePanelGrid.Visibility        = Visibility.Visible;

                ResendPanel.Visibility      = Visibility.Visible;

                ResendButton.Visibility         = Visibility.Hidden;

                SubmitButton.Visibility     = Visibility.Visible;

                CodeTextBox.Focus();

                StartExpiryTimer();

            }

            SubtitleText.Text = StringExtensions.Translate(CallerCheck.anw(1061140425));

            HintText.Text = StringExtensions.Translate(CallerCheck.anw(1061140817));

            MaskedEmailText.Text = StringExtensions.Translate(CallerCheck.anw(1061135875)) + CallerCheck.anw(1061128087) + maskedEmail;

            ResendButton.Content = StringExtensions.Translate(CallerCheck.anw(1061134929));

            RequestCodeButton.Content = StringExtensions.Translate(CallerCheck.anw(1061141714));

        }

        /// <summary>
        /// Moves the AD_SOYAD dialog from its email panel to the code panel, then requests the code
        /// and restarts the countdown, as ApplyMode does up front for the other code modes.
        /// </summary>
        private void ResendButton_Click(object sender, RoutedEventArgs e)

        {

            EmailPanelGrid.Visibility    = Visibility.Hidden;

            CodePanelGrid.Visibility         = Visibility.Visible;

            ResendPanel.Visibility       = Visibility.Visible;

            ResendButton.Visibility          = Visibility.Hidden;

            SubmitButton.Visibility      = Visibility.Visible;

            CodeTextBox.Focus();

            SendCode();

            StartExpiryTimer();

        }

        internal string MaskEmail(string email)
        {

            if (string.IsNullOrEmpty(email))

                return string.Empty;

            int atIndex = email.IndexOf('@');

            // An address with no at sign comes back unchanged.
            if (atIndex == -1)

                return email;

            string localPart = email.Substring(0, atIndex);

            string domainPart = email.Substring(atIndex);

            // A local part of zero or one character gets a fixed prefix instead, because the
            // two-character Substring below would throw on it.
            if (localPart.Length <= 1)

                return CallerCheck.anw(1061126718) + domainPart;

            string visiblePart = localPart.Substring(0, 2);

            string hiddenPart = new string(
                '*',
                Math.Max(localPart.Length - 2, 1)
            );

            return visiblePart + hiddenPart + domainPart;

        }

        private void StartExpiryTimer()

        {

            // Unhooking and stopping the old timer keeps a restart from leaving two timers
            // decrementing expiryRemaining.
            if (expiryTimer != null)

            {

                expiryTimer.Stop();

                expiryTimer.Tick -= ExpiryTimer_Tick;

                expiryTimer = null;

            }

            // Ten minutes is 600 one-second ticks; the expired branch of ExpiryTimer_Tick runs on
            // the tick after the value reaches zero.
            expiryRemaining = TimeSpan.FromMinutes(10);

            ExpiryText.Text = expiryRemaining.ToString(CallerCheck.anw(1061121980));

            expiryTimer = new DispatcherTimer();

            expiryTimer.Interval = TimeSpan.FromSeconds(1);

            expiryTimer.Tick += ExpiryTimer_Tick;

            expiryTimer.Start();

        }

        private void ExpiryTimer_Tick(object sender, EventArgs e)

        {

            if (expiryRemaining > TimeSpan.Zero)

            {

                expiryRemaining = expiryRemaining.Add(TimeSpan.FromSeconds(-1));

                ExpiryText.Text = expiryRemaining.ToString(CallerCheck.anw(1061121980));

                return;

            }

            expiryTimer.Stop();

            ExpiredPanel.Visibility = Visibility.Hidden;

            ExpiredMessageText.Text = StringExtensions.Translate(CallerCheck.anw(1061139538));

            CodeTextBox.Visibility = Visibility.Collapsed;

            ResendPanel.Visibility = Visibility.Hidden;

            RetryPanel.Visibility = Visibility.Visible;

            // The button is re-enabled and relabelled so it can be pressed after expiry.
            // SubmitButton_Click then sees expiryRemaining at zero and only closes the window.
            SubmitButton.IsEnabled = true;

            SubmitButton.Content = StringExtensions.Translate(CallerCheck.anw(1061135185));

        }

        /// <summary>
        /// Any exception, including an InvalidCastException when the first error is not a Failure,
        /// lands in the catch, which closes the window without a dialog result. A branch that calls
        /// ShowFailure and returns leaves the dialog open for another try.
        /// </summary>
        private async void SubmitButton_Click(object sender, RoutedEventArgs e)

        {

            try

            {

                if (expiryRemaining <= TimeSpan.Zero)

                {

                    Close();

                    return;

                }

                string code = CodeTextBox.Text;

                if (mode == DialogMode.AD_SOYAD)

                {
                    string token =

                        operations.GetAccessToken();

                    Result<string> enableResult =

                        await operations.EnableTwoFactorAsync(token, code);

                    if (enableResult.IsSuccess)

                    {

                        // Only a non-empty code marks the setting enabled and sets isVerified.
                        if (!string.IsNullOrEmpty(code) && !code.IsEmpty())

                        {

                            await operations.SetEnable2FAAsync(true);

                            isVerified = true;

                        }

                    }

                    else
                    {

                        // Only the first error is examined. Failure code 5 is handled like
                        // success, while any other code shows the message and keeps the dialog
                        // open.
                        Failure failure = (Failure)enableResult.Errors[0];

                        errorMessage = failure.Description;

                        errorCode = failure.Code;

                        if (failure.Code == 5)
                        {

                            await operations.SetEnable2FAAsync(true);

                            isVerified = true;

                        }

                        else
                        {

                            ShowFailure(failure, true);

                            return;

                        }

                    }

                }

                else if (mode == DialogMode.TELEFON)

                {
                    string token = operations.GetAccessToken();

                    // Mirrors the AD_SOYAD branch, but uses DisableTwoFactorAsync and sets the
                    // flag to false.
                    Result disableResult =

                        await operations.DisableTwoFactorAsync(token, code);

                    if (disableResult.IsSuccess)
                    {

                        if (!string.IsNullOrEmpty(code) && !code.IsEmpty())

                        {

                            await operations.SetEnable2FAAsync(false);

                            isVerified = true;

                        }

                    }

                    else
                    {

                        Failure failure = (Failure)disableResult.Errors[0];

                        errorMessage = failure.Description;

                        errorCode = failure.Code;

                        if (failure.Code == 5)
                        {

                            await operations.SetEnable2FAAsync(false);

                            isVerified = true;

                        }

                        else
                        {

                            ShowFailure(failure, true);

                            return;

                        }

                    }

                }

                else if (mode == DialogMode.FCM_G_T)
                {

                    // No service call is made on submit in this mode; the entered text is handed
                    // back as newEmail.
                    newEmail = code;

                }

                else
                {

                    Result<string> tokenResult =

                        await operations.VerifyTwoFactorAsync(identifier, code);

                    if (tokenResult.IsSuccess)
                    {

                        verifiedToken = tokenResult.Value;

                    }

                    else
                    {

                        Failure failure = (Failure)tokenResult.Errors[0];

                        errorMessage = failure.Description;

                        errorCode = failure.Code;

                        // Code 3 is not shown to the user. Execution falls through to DialogResult
                        // true, with errorCode and errorMessage left set for the caller.
                        if (errorCode != 3)
                        {

                            ShowFailure(failure, true);

                            return;

                        }

                    }

                }

                // Setting DialogResult on a window opened with ShowDialog closes it and makes
                // ShowDialog return true. On a window that was not opened as a dialog, WPF throws,
                // and the catch closes the window instead.
                DialogResult = true;

            }

            catch
            {

                Close();

            }

        }

        /// <summary>
        /// DialogResult false closes a modal dialog; the catch covers the case where setting it
        /// throws.
        /// </summary>
        private void DismissButton_Click(object sender, RoutedEventArgs e)

        {

            try

            {

                DialogResult = false;

            }

            catch
            {

                Close();

            }

        }

        /// <summary>
        /// Greys out the button and starts a one-minute cooldown, after which ResendTimer_Tick
        /// re-enables it. The expiry countdown restarts because a new code is requested.
        /// </summary>
        private void RequestCodeButton_Click(object sender, RoutedEventArgs e)

        {
            RequestCodeButton.IsEnabled = false;

            RequestCodeButton.Foreground = new SolidColorBrush(Colors.Gray);

            StartExpiryTimer();

            StartResendTimer();

            SendCode();

        }

        /// <summary>
        /// Lets callers start a request without awaiting it. Any exception from SendCodeAsync is
        /// swallowed, and the user sees nothing.
        /// </summary>
        private async void SendCode()

        {

            try
            {

                await SendCodeAsync();
            }

            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Requests a code using the same service calls as submit, with string.Empty in place of
        /// the code. Failures show a message without clearing the input and set errorMessage but
        /// not errorCode.
        /// </summary>
        private async System.Threading.Tasks.Task SendCodeAsync()
        {

            if (mode == DialogMode.AD_SOYAD)

            {
                string token = operations.GetAccessToken();

                FluentResults.Result<string> enableResult =

                await operations.EnableTwoFactorAsync(token, string.Empty);

                if (enableResult.IsSuccess)
                    maskedEmail = MaskEmail(enableResult.Value);

                else
                {

                    Failure failure = (Failure)enableResult.Errors[0];

                    errorMessage = failure.Description;

                    ShowFailure(failure, false);
                }

            }

            else if (mode == DialogMode.TELEFON)

            {
                string token = operations.GetAccessToken();

                FluentResults.Result disableResult =

                await operations.DisableTwoFactorAsync(token, string.Empty);

                if (disableResult.IsSuccess == false)
                {

                    Failure failure = (Failure)disableResult.Errors[0];

                    errorMessage = failure.Description;

                    ShowFailure(failure, false);

                }

            }

            else if (mode == DialogMode.FCM_G_T)

            {
                string token = operations.GetAccessToken();

                // In this branch the access token goes in the second argument; the fallback branch
                // below puts identifier in the first argument and leaves the second empty.
                FluentResults.Result<string> resendResult =

                await operations.ResendPasscodeAsync(string.Empty, token);

                if (resendResult.IsSuccess)
                    maskedEmail = MaskEmail(resendResult.Value);

                else
                {

                    Failure failure = (Failure)resendResult.Errors[0];

                    errorMessage = failure.Description;

                    ShowFailure(failure, false);

                }

            }

            else
            {

                string tempToken = identifier;

                FluentResults.Result<string> resendResult =

                await operations.ResendPasscodeAsync(tempToken, string.Empty);

                if (!resendResult.IsSuccess)
                {

                    Failure failure = (Failure)resendResult.Errors[0];

                    errorMessage = failure.Description;

                    ShowFailure(failure, false);

                }

            }

        }

        private void StartResendTimer()

        {

            if (resendTimer != null)

            {

                resendTimer.Stop();

                resendTimer.Tick -= ResendTimer_Tick;

                resendTimer = null;

            }

            resendRemaining = TimeSpan.FromMinutes(1);

            ResendCountdownText.Text = CallerCheck.anw(1061128087) + StringExtensions.Translate(CallerCheck.anw(1061135496)) + CallerCheck.anw(1061128087)
                + resendRemaining.ToString(CallerCheck.anw(1061121980));

            resendTimer = new DispatcherTimer();

            resendTimer.Interval = TimeSpan.FromSeconds(1);

            resendTimer.Tick += ResendTimer_Tick;

            resendTimer.Start();

        }

        /// <summary>
        /// After reaching zero it runs one more tick, then re-enables RequestCodeButton, restores
        /// its foreground from an application resource brush, stops and clears the label.
        /// </summary>
        private void ResendTimer_Tick(object sender, EventArgs e)

        {

            if (resendRemaining > TimeSpan.Zero)
            {

                resendRemaining = resendRemaining.Add(TimeSpan.FromSeconds(-1));

                ResendCountdownText.Text = CallerCheck.anw(1061128087)
                    + StringExtensions.Translate(CallerCheck.anw(1061135496)) + CallerCheck.anw(1061128087)
                    + resendRemaining.ToString(CallerCheck.anw(1061121980));

            }

            else
            {
                RequestCodeButton.IsEnabled = true;

                Brush brush = (Brush)Application.Current.Resources[CallerCheck.anw(1061143089)];

                RequestCodeButton.Foreground = brush;

                resendTimer.Stop();

                ResendCountdownText.Text = string.Empty;

            }

        }

        /// <summary>
        /// For example, 12345 leaves the button disabled and 123456 enables it. Any non-digit
        /// disables it, whatever the source of the text.
        /// </summary>
        private void CodeTextBox_TextChanged(object sender, TextChangedEventArgs e)

        {

            string s = this.CodeTextBox.Text;

            SubmitButton.IsEnabled = (s.Length >= 6 &&
                s.All(char.IsDigit));

        }

        private void CodeTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)

        {

            // Blocks any typed text that contains a non-digit: "a" is rejected, while "7" goes
            // through.
            e.Handled = !e.Text.All(char.IsDigit);

        }

        private void CodeTextBox_KeyDown(object sender, KeyEventArgs e)

        {

            // Enter submits only when the digit check has enabled the button. It is marked handled
            // either way, so it does not reach other handlers.
            if (e.Key == Key.Return)

            {

                if (SubmitButton.IsEnabled)

                    SubmitButton_Click(sender, e);

                e.Handled = true;

            }

        }

        /// <summary>
        /// The dialog is modal and owned by this window, so the code below runs only after the user
        /// closes it.
        /// </summary>
        private void ShowFailure(Failure failure, bool clearInput)

        {

            MessageDialog s = new MessageDialog()

            {

                Owner = Window.GetWindow(this)

            };

            s.SetDetail(GetFailureMessage(failure));

            s.ShowDialog();

            // A LoginRequired failure closes this window at once and skips the input reset.
            if (failure != null && failure.Code == Failure.FailureCode.LoginRequired)

            {

                Close();

                return;

            }

            // Input is cleared only when requested and while the code is still valid.
            if (clearInput && expiryRemaining > TimeSpan.Zero)

            {

                CodeTextBox.Clear();

                CodeTextBox.Focus();

            }

        }

        private string GetFailureMessage(Failure failure)
        {

            // A null failure yields a translated generic message instead of calling UserMessage.
            if (failure == null)

                return StringExtensions.Translate(CallerCheck.anw(1061137864));

            return failure.UserMessage();

        }
    }
}
