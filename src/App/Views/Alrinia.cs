#pragma warning disable
using FluentResults;
using valtara;
using valtara.Business;
using valtara.Business.User;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Xml.Schema;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Xml.Serialization;
using System.Runtime.Versioning;
namespace App.Views
{
    public sealed class BoolToNumberConverter : System.Windows.Data.IValueConverter
    {
        public BoolToNumberConverter() { }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? 0 : 35;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    public sealed class WindowsVersionTextConverter : System.Windows.Data.IValueConverter
    {
        public WindowsVersionTextConverter() { }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = (string)value;
            System.Version minimumVersion = new System.Version(6, 2, 9200, 0);
            if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT && System.Environment.OSVersion.Version >= minimumVersion)
            {
                return text;
            }

            return string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    internal sealed class ShelfTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public ShelfTemplateSelector() { }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            System.Windows.FrameworkElement element = container as System.Windows.FrameworkElement;
            BookShelfItem shelfItem = item as BookShelfItem;
            if (shelfItem == null)
            {
                return null;
            }

            if (shelfItem.ShelfMode.Equals(CallerCheck.GetString(1061135465)))
            {
                return element.FindResource(CallerCheck.GetString(1061100319)) as System.Windows.DataTemplate;
            }

            if (shelfItem.ShelfMode.Equals(CallerCheck.GetString(1061134947)))
            {
                return element.FindResource(CallerCheck.GetString(1061100300)) as System.Windows.DataTemplate;
            }

            return element.FindResource(CallerCheck.GetString(1061100344)) as System.Windows.DataTemplate;
        }
    }
    public sealed class UserProfilePage : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector
    {
        private WebConsentPage consentPage;
        internal System.Windows.Controls.Button backButton;
        internal System.Windows.Controls.StackPanel contentPanel;
        internal System.Windows.Controls.TextBlock userNameLabel;
        internal System.Windows.Controls.TextBox userNameBox;
        internal System.Windows.Controls.TextBlock emailLabel;
        internal System.Windows.Controls.TextBox emailBox;
        internal System.Windows.Controls.TextBlock displayNameLabel;
        internal System.Windows.Controls.TextBox displayNameBox;
        internal System.Windows.Controls.TextBlock firstNameLabel;
        internal System.Windows.Controls.TextBox firstNameBox;
        internal System.Windows.Controls.TextBlock lastNameLabel;
        internal System.Windows.Controls.TextBox lastNameBox;
        internal System.Windows.Controls.TextBlock phoneLabel;
        internal System.Windows.Controls.TextBox phoneBox;
        internal System.Windows.Controls.TextBlock birthdayLabel;
        internal System.Windows.Controls.DatePicker birthdayPicker;
        internal System.Windows.Controls.TextBlock genderLabel;
        internal System.Windows.Controls.RadioButton maleRadio;
        internal System.Windows.Controls.RadioButton femaleRadio;
        internal System.Windows.Controls.RadioButton unspecifiedRadio;
        internal System.Windows.Controls.TextBlock reviewLabel;
        internal System.Windows.Controls.RadioButton anonymousReviewRadio;
        internal System.Windows.Controls.RadioButton publicReviewRadio;
        internal System.Windows.Controls.Button saveButton;
        private bool contentLoaded;
        private IAsyncOperations operations = ServiceRegistry.GetHostProvider();
        public UserProfilePage()
        {
            InitializeComponent();
            ApplyLabels();
            LoadProfile();
        }

        private void ApplyLabels()
        {
            userNameLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061139991)) + CallerCheck.GetString(1061126718);
            emailLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061136028)) + CallerCheck.GetString(1061126718);
            displayNameLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061134456)) + CallerCheck.GetString(1061126718);
            firstNameLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061135825));
            lastNameLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061135448));
            phoneLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061142380));
            birthdayLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061137434));
            genderLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061135716));
            maleRadio.Content = StringExtensions.Translate(CallerCheck.GetString(1061141314));
            femaleRadio.Content = StringExtensions.Translate(CallerCheck.GetString(1061135790));
            unspecifiedRadio.Content = StringExtensions.Translate(CallerCheck.GetString(1061140973));
            saveButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061135220));
            reviewLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061137572));
            anonymousReviewRadio.Content = StringExtensions.Translate(CallerCheck.GetString(1061136000));
            publicReviewRadio.Content = StringExtensions.Translate(CallerCheck.GetString(1061134384));
        }

        private async void LoadProfile()
        {
            contentPanel.Visibility = Visibility.Hidden;
            string userToken = operations.GetAccessToken();
            Result result = await operations.RefreshUserAsync(userToken, null);
            if (result.IsSuccess)
            {
                ShowProfile();
            }
        }

        private void ShowProfile()
        {
            valtara.Business.User.Model.UserModel user = operations.GetCurrentUser();
            userNameBox.Text = user.UserName;
            userNameBox.IsEnabled = false;
            emailBox.Text = user.Email;
            displayNameBox.Text = user.DisplayName;
            firstNameBox.Text = user.FirstName;
            lastNameBox.Text = user.LastName;
            phoneBox.Text = user.Phone;
            switch (user.Gender)
            {
                case 0:
                    unspecifiedRadio.IsChecked = true;
                    break;
                case 1:
                    maleRadio.IsChecked = true;
                    break;
                case 2:
                    femaleRadio.IsChecked = true;
                    break;
                default:
                    unspecifiedRadio.IsChecked = true;
                    break;
            }

            if (user.Birthday != null && !(user.Birthday == string.Empty))
            {
                birthdayPicker.SelectedDate = DateTime.Parse(user.Birthday, CultureInfo.InvariantCulture);
            }

            contentPanel.Visibility = Visibility.Visible;
            if (user.AnonyMousReview == 1)
            {
                anonymousReviewRadio.IsChecked = true;
                publicReviewRadio.IsChecked = false;
            }
            else
            {
                anonymousReviewRadio.IsChecked = false;
                publicReviewRadio.IsChecked = true;
            }
        }

        private int GetSelectedGender()
        {
            if (maleRadio.IsChecked.Value)
            {
                return 1;
            }

            if (femaleRadio.IsChecked.Value)
            {
                return 2;
            }

            return 0;
        }

        private int GetSelectedReviewMode()
        {
            if (anonymousReviewRadio.IsChecked.Value)
            {
                return 1;
            }

            return 0;
        }

        private void BackButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
                return;
            }

            MessageBox.Show(CallerCheck.GetString(1061112380));
        }

        private void SaveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            valtara.Business.User.Model.UserModel user = operations.GetCurrentUser();
            VerificationChoiceDialog dialog = new VerificationChoiceDialog(user.IsMatchApple, user.IsMatchFacebook, user.IsMatchLine, user.IsMatchGoogle, Window.GetWindow(this));
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            switch (dialog.GetChoice())
            {
                default:
                    return;
                case VerificationMethod.Password:
                    string password = dialog.GetPassword();
                    if (operations.GetCurrentUser().Enable2FA)
                    {
                        VerificationWindow verification = new VerificationWindow(DialogMode.TwoFactor)
                        {
                            Owner = Window.GetWindow(this),
                        };
                        bool? verified = verification.ShowDialog();
                        if (!(verified == true) || verification.newEmail == null || System.Linq.EnumerableEx.IsEmpty(verification.newEmail))
                        {
                            return;
                        }

                        SubmitProfile(password, verification.newEmail, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }
                    else
                    {
                        SubmitProfile(password, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    }

                    break;
                case VerificationMethod.Facebook:
                    NavigateToConsent(CallerCheck.GetString(1061111898));
                    break;
                case VerificationMethod.Line:
                    NavigateToConsent(CallerCheck.GetString(1061111883));
                    break;
                case VerificationMethod.Apple:
                    NavigateToConsent(CallerCheck.GetString(1061111920));
                    break;
                case VerificationMethod.Google:
                    NavigateToConsent(CallerCheck.GetString(1061111908));
                    break;
            }
        }

        private void NavigateToConsent(string applicationId)
        {
            consentPage = new WebConsentPage()
            {
                ConsentVersion = CallerCheck.GetString(1061113619),
                ApplicationId = applicationId,
            };
            NavigationService.Navigate(consentPage);
        }

        private async void SubmitProfile(string password, string twoFactorCode, string recordThird, string recordFourth, string recordFifth, string recordSixth, string recordSeventh)
        {
            // The page's edits go into the user that UpdateProfileAsync sends.
            valtara.Business.User.Model.UserModel user = operations.GetCurrentUser();
            user.Email = emailBox.Text;
            user.DisplayName = displayNameBox.Text;
            user.FirstName = firstNameBox.Text;
            user.LastName = lastNameBox.Text;
            user.Phone = phoneBox.Text;
            user.Birthday = birthdayPicker.SelectedDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? string.Empty;
            user.Gender = GetSelectedGender();
            user.AnonyMousReview = GetSelectedReviewMode();
            string userToken = operations.GetAccessToken();
            Result result = await operations.UpdateProfileAsync(userToken, password, twoFactorCode, recordThird, recordFourth, recordFifth, recordSixth, recordSeventh);
            if (result.IsSuccess)
            {
                ShowProfile();
            }
        }

        private void OnConsentPageReturned(object sender, System.Windows.RoutedEventArgs e)
        {
            bool expected = true;
            bool hasConsent = consentPage != null && WebConsentPage.IsBusy && WebConsentPage.PendingResult != null;
            consentPage = null;
            if (!hasConsent)
            {
                return;
            }

            if (operations.GetCurrentUser().Enable2FA)
            {
                VerificationWindow verification = new VerificationWindow(DialogMode.TwoFactor)
                {
                    Owner = Window.GetWindow(this),
                };
                bool? verified = verification.ShowDialog();
                if (verified == expected && verification.newEmail != null && !System.Linq.EnumerableEx.IsEmpty(verification.newEmail))
                {
                    SubmitProfile(string.Empty, verification.newEmail, WebConsentPage.PendingResult.GetFirstText() ?? string.Empty, WebConsentPage.PendingResult.GetSecondText() ?? string.Empty, WebConsentPage.PendingResult.GetThirdText() ?? string.Empty, WebConsentPage.PendingResult.GetFourthText() ?? string.Empty, WebConsentPage.PendingResult.GetFifthText() ?? string.Empty);
                }
            }
            else
            {
                SubmitProfile(string.Empty, string.Empty, WebConsentPage.PendingResult.GetFirstText() ?? string.Empty, WebConsentPage.PendingResult.GetSecondText() ?? string.Empty, WebConsentPage.PendingResult.GetThirdText() ?? string.Empty, WebConsentPage.PendingResult.GetFourthText() ?? string.Empty, WebConsentPage.PendingResult.GetFifthText() ?? string.Empty);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }

            contentLoaded = true;
            System.Uri resourceLocator = new System.Uri(CallerCheck.GetString(1061115430), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    backButton = (System.Windows.Controls.Button)target;
                    backButton.Click += new System.Windows.RoutedEventHandler(BackButton_Click);
                    return;
                case 2:
                    contentPanel = (System.Windows.Controls.StackPanel)target;
                    return;
                case 3:
                    userNameLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 4:
                    userNameBox = (System.Windows.Controls.TextBox)target;
                    return;
                case 5:
                    emailLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 6:
                    emailBox = (System.Windows.Controls.TextBox)target;
                    return;
                case 7:
                    displayNameLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 8:
                    displayNameBox = (System.Windows.Controls.TextBox)target;
                    return;
                case 9:
                    firstNameLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 10:
                    firstNameBox = (System.Windows.Controls.TextBox)target;
                    return;
                case 11:
                    lastNameLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 12:
                    lastNameBox = (System.Windows.Controls.TextBox)target;
                    return;
                case 13:
                    phoneLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 14:
                    phoneBox = (System.Windows.Controls.TextBox)target;
                    return;
                case 15:
                    birthdayLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 16:
                    birthdayPicker = (System.Windows.Controls.DatePicker)target;
                    return;
                case 17:
                    genderLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 18:
                    maleRadio = (System.Windows.Controls.RadioButton)target;
                    return;
                case 19:
                    femaleRadio = (System.Windows.Controls.RadioButton)target;
                    return;
                case 20:
                    unspecifiedRadio = (System.Windows.Controls.RadioButton)target;
                    return;
                case 21:
                    reviewLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 22:
                    anonymousReviewRadio = (System.Windows.Controls.RadioButton)target;
                    return;
                case 23:
                    publicReviewRadio = (System.Windows.Controls.RadioButton)target;
                    return;
                case 24:
                    saveButton = (System.Windows.Controls.Button)target;
                    saveButton.Click += new System.Windows.RoutedEventHandler(SaveButton_Click);
                    return;
                default:
                    contentLoaded = true;
                    return;
            }
        }
    }
    public sealed class IntOneToBoolConverter : System.Windows.Data.IValueConverter
    {
        public IntOneToBoolConverter() { }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value == 1)
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    public sealed class VerificationChoiceDialog : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        private VerificationMethod choice;
        internal System.Windows.Controls.TextBlock titleLabel;
        internal System.Windows.Controls.Grid rootGrid;
        internal System.Windows.Controls.Button cancelButton;
        internal System.Windows.Controls.TextBlock passwordLabel;
        internal System.Windows.Controls.PasswordBox passwordBox;
        internal System.Windows.Controls.TextBlock optionsLabel;
        internal System.Windows.Controls.Button facebookButton;
        internal System.Windows.Controls.TextBlock facebookLabel;
        internal System.Windows.Controls.Button lineButton;
        internal System.Windows.Controls.TextBlock lineLabel;
        internal System.Windows.Controls.Button appleButton;
        internal System.Windows.Controls.TextBlock appleLabel;
        internal System.Windows.Controls.Button googleButton;
        internal System.Windows.Controls.TextBlock googleLabel;
        private bool contentLoaded;
        public VerificationChoiceDialog()
        {
            InitializeComponent();
        }

        public VerificationChoiceDialog(bool hasApple, bool hasFacebook, bool hasLine, bool hasGoogle, System.Windows.Window owner)
        {
            InitializeComponent();
            Owner = owner;
            Title = StringExtensions.Translate(CallerCheck.GetString(1061135206));
            passwordLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061135206));
            titleLabel.Text = StringExtensions.Translate(CallerCheck.GetString(1061135206));
            if (hasApple)
            {
                appleButton.Visibility = Visibility.Visible;
            }

            if (hasFacebook)
            {
                facebookButton.Visibility = Visibility.Visible;
            }

            if (hasLine)
            {
                lineButton.Visibility = Visibility.Visible;
            }

            if (hasGoogle)
            {
                googleButton.Visibility = Visibility.Visible;
            }

            if (hasApple || hasFacebook || hasLine || hasGoogle)
            {
                optionsLabel.Visibility = Visibility.Visible;
            }
        }

        public string GetPassword()
        {
            return passwordBox.Password;
        }

        public void SetPassword(string password)
        {
            passwordBox.Password = password;
        }

        public VerificationMethod GetChoice()
        {
            return choice;
        }

        private void SetChoice(VerificationMethod method)
        {
            choice = method;
        }

        private void PasswordButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetChoice(VerificationMethod.Password);
            DialogResult = true;
        }

        private void FacebookButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetChoice(VerificationMethod.Facebook);
            DialogResult = true;
        }

        private void LineButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetChoice(VerificationMethod.Line);
            DialogResult = true;
        }

        private void AppleButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetChoice(VerificationMethod.Apple);
            DialogResult = true;
        }

        private void GoogleButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetChoice(VerificationMethod.Google);
            DialogResult = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }

            contentLoaded = true;
            System.Uri resourceLocator = new System.Uri(CallerCheck.GetString(1061113936), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((VerificationChoiceDialog)target).Closing += new System.ComponentModel.CancelEventHandler(Window_Closing);
                    return;
                case 2:
                    titleLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 3:
                    rootGrid = (System.Windows.Controls.Grid)target;
                    return;
                case 4:
                    cancelButton = (System.Windows.Controls.Button)target;
                    cancelButton.Click += new System.Windows.RoutedEventHandler(CancelButton_Click);
                    return;
                case 5:
                    passwordLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 6:
                    passwordBox = (System.Windows.Controls.PasswordBox)target;
                    return;
                case 7:
                    optionsLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 8:
                    facebookButton = (System.Windows.Controls.Button)target;
                    facebookButton.Click += new System.Windows.RoutedEventHandler(FacebookButton_Click);
                    return;
                case 9:
                    facebookLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 10:
                    lineButton = (System.Windows.Controls.Button)target;
                    lineButton.Click += new System.Windows.RoutedEventHandler(LineButton_Click);
                    return;
                case 11:
                    lineLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 12:
                    appleButton = (System.Windows.Controls.Button)target;
                    appleButton.Click += new System.Windows.RoutedEventHandler(AppleButton_Click);
                    return;
                case 13:
                    appleLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 14:
                    googleButton = (System.Windows.Controls.Button)target;
                    googleButton.Click += new System.Windows.RoutedEventHandler(GoogleButton_Click);
                    return;
                case 15:
                    googleLabel = (System.Windows.Controls.TextBlock)target;
                    return;
                case 16:
                    ((System.Windows.Controls.Button)target).Click += new System.Windows.RoutedEventHandler(PasswordButton_Click);
                    return;
                default:
                    contentLoaded = true;
                    return;
            }
        }
    }
    internal sealed class SwitchItemViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string name = string.Empty;
        private bool enableSwitch = true;
        public SwitchItemViewModel(string text, bool enabled)
        {
            Name = text;
            EnableSwitch = enabled;
        }

        public string Name
        {
            get
            {
                return StringExtensions.Translate(name);
            }

            set
            {
                name = value;
                OnPropertyChanged(CallerCheck.GetString(1061143885));
            }
        }

        public bool EnableSwitch
        {
            get
            {
                return enableSwitch;
            }

            set
            {
                enableSwitch = value;
                OnPropertyChanged(CallerCheck.GetString(1061148880));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    public sealed class BoolPassThroughConverter : System.Windows.Data.IValueConverter
    {
        public BoolPassThroughConverter() { }

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    public sealed class ConfirmationWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        private CollectionConflictViewModel viewModel;
        public TextCallback MessageBus;
        private bool contentLoaded;
        public ConfirmationWindow(object conflict)
        {
            InitializeComponent();
            viewModel = new CollectionConflictViewModel(conflict);
            DataContext = viewModel;
            viewModel.AddResolvedCallback(OnResolved);
        }

        private void OnResolved()
        {
            MessageBus(KeyNames.SecondaryKey);
            Close();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }

            contentLoaded = true;
            System.Uri resourceLocator = new System.Uri(CallerCheck.GetString(1061099293), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            contentLoaded = true;
        }
    }
}
