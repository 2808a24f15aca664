/*
 * Drives a WPF settings page. It builds a list of setting rows from a view model, then matches
 * each click on a row or toggle by its translated display name to one branch. That branch opens a
 * page, a dialog or a picker, and sends the chosen value to the service from
 * ServiceRegistry.GetHostProvider. The returnKey field records a key for each change, and
 * OnBackClick passes it to BackRequested before navigating back. Choosing a data folder runs on a
 * BackgroundWorker while a busy panel covers the content grid. The picture path reads an image
 * file, crops it to a square and uploads it as Base64.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using FluentResults;
using valtara.Business.User.Model;
using Microsoft.Win32;
using WPFCustomMessageBox;
using DrawingImage = System.Drawing.Image;

namespace App.Views;

/// <summary>
/// SettingsPage.xaml の相互作用ロジック
/// </summary>
public sealed partial class SettingsPage : Page {
    /// <summary>
    /// Used for every read and write of settings, session state, tokens and the current user; it is
    /// set once in the constructor and never replaced.
    /// </summary>
    private IAsyncOperations service;

    /// <summary>
    /// Supplies the rows bound to settingsList. LoadSettings replaces it with a new instance, so
    /// items taken from an earlier instance no longer show on screen.
    /// </summary>
    private SettingsViewModel viewModel;

    /// <summary>
    /// Key handed to BackRequested when leaving. It starts as KeyNames.PrimaryKey and is
    /// overwritten by each handler that changes something, so the last change wins: picking a sort
    /// option sets TertiaryKey, then uploading a picture sets SenaryKey, and SenaryKey is reported.
    /// </summary>
    private string returnKey;

    /// <summary>
    /// Called with returnKey by OnBackClick just before going back. A handler has to be attached
    /// before the user can go back, because the call is made directly.
    /// </summary>
    public TextCallback BackRequested;

    /// <summary>
    /// User read once while the page is built; the click handlers ask the service again each time
    /// they need user flags.
    /// </summary>
    private UserModel currentUser;

    /// <summary>
    /// Most recent consent page. OpenConsentPage replaces it, and OnLoaded reads its ApplicationId
    /// to name the provider in the message it shows afterwards.
    /// </summary>
    private WebConsentPage consentPage;

    /// <summary>
    /// Applies a folder choice off the UI thread. Only the folder branch of OnRowClick starts it.
    /// </summary>
    private BackgroundWorker worker;

    /// <summary>
    /// InitializeComponent must run before UpdateVersionText and LoadSettings, since both write to
    /// named controls that exist only after it.
    /// </summary>
    public SettingsPage() {
        service = ServiceRegistry.GetHostProvider();

        returnKey = KeyNames.PrimaryKey;

        consentPage = new WebConsentPage();
        worker = new BackgroundWorker();

        InitializeComponent();

        UpdateVersionText();
        LoadSettings();
        currentUser = service.GetCurrentUser();

        // These handlers serve every later RunWorkerAsync call. OnWorkerCompleted undoes the
        // visibility swap the folder branch makes before starting.
        worker.DoWork += OnWorkerDoWork;
        worker.RunWorkerCompleted += OnWorkerCompleted;
        worker.WorkerSupportsCancellation = true;
    }

    /// <summary>
    /// Writes a filled marker for a stable build and a hollow marker otherwise, then the same label
    /// and AppPaths.AppVersion.
    /// </summary>
    private void UpdateVersionText() {
        if (AppPaths.IsStableBuild) {
            statusText.Text = "●健診名：" + AppPaths.AppVersion;
        }
        else {
            statusText.Text = "○健診名：" + AppPaths.AppVersion;
        }
    }

    /// <summary>
    /// Runs after OnWorkerDoWork ends, whether it finished or threw, on the thread that started the
    /// worker. It shows the grid again and hides the busy panel.
    /// </summary>
    private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
        contentGrid.Visibility = Visibility.Visible;
        busyPanel.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Runs on a worker thread with the folder path given to RunWorkerAsync. The path is applied
    /// through AppUtilities.ApplyFolderSelection, and then the app option row for the folder entry
    /// shows the path as its option.
    /// </summary>
    private void OnWorkerDoWork(object sender, DoWorkEventArgs e) {
        string text = (string)e.Argument;
        AppUtilities.ApplyFolderSelection(text, service.GetFolderSettings());
        foreach (NamedOption item in viewModel.GetAppOptionItems()) {
            // Uses the same text id as the folder branch of OnRowClick, so the row updated here is
            // the row the user clicked.
            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061138982))) {
                item.Option = text;
            }
        }
    }

    /// <summary>
    /// Builds a new view model and binds its composite collection as both ItemsSource and
    /// DataContext of settingsList. It runs in the constructor and again after a verified
    /// two-factor dialog, so every row is rebuilt each time.
    /// </summary>
    private void LoadSettings() {
        viewModel = new SettingsViewModel();
        CompositeCollection fields = viewModel.BuildCompositeItems();
        settingsList.ItemsSource = fields;
        settingsList.DataContext = fields;
        // Profile data is requested only after the list is bound.
        viewModel.RefreshUserProfile();
    }

    /// <summary>
    /// BackRequested is called only when there is a back entry; otherwise a message is shown and
    /// the caller hears nothing. Row handlers also call this after setting returnKey themselves.
    /// </summary>
    private void OnBackClick(object sender, RoutedEventArgs e) {
        if (NavigationService.CanGoBack) {
            BackRequested(returnKey);
            NavigationService.GoBack();
        }
        else {
            MessageBox.Show("前のページはありません");
        }
    }

    /// <summary>
    /// Each call makes a new WebConsentPage and stores it in consentPage, so OnLoaded later sees
    /// the provider of the last sign-in started. The current access token goes in ExtraQuery and
    /// the caller's value in AdditionalQuery.
    /// </summary>
    private void OpenConsentPage(string applicationId, string additionalQuery) {
        WebConsentPage page = consentPage = new WebConsentPage();
        page.ConsentVersion = "consent@mail.example";
        page.ApplicationId = applicationId;
        page.ExtraQuery = service.GetAccessToken();
        page.AdditionalQuery = additionalQuery;
        // The ! operator only silences the nullable warning; if the page is not hosted in a
        // navigation container, this call throws.
        NavigationService!.Navigate(page);
    }

    /// <summary>
    /// Handles a row click by the type of its DataContext. ConnectionItem rows open pages, dialogs
    /// or provider sign-in, NamedOption rows open a picker and save the choice, and any other type
    /// is ignored. Each branch compares item.Name with a translated text and returns, so at most
    /// one branch runs per click. The method is async void, so an exception thrown after the cache
    /// branch awaits goes straight to the dispatcher.
    /// </summary>
    private async void OnRowClick(object sender, MouseButtonEventArgs e) {
        // The sender must be a StackPanel; any other element makes this cast throw.
        object dataContext = ((StackPanel)sender).DataContext;
        if (dataContext is ConnectionItem item) {
            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061139060))) {
                // Setting the key first makes BackRequested receive SecondaryKey instead of
                // whatever earlier changes stored.
                returnKey = KeyNames.SecondaryKey;
                OnBackClick(sender, e);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061136205))) {
                UserProfilePage profilePage = new UserProfilePage();
                this.NavigationService!.Navigate(profilePage);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061135358))) {
                PasswordSetupPage passwordPage = new PasswordSetupPage();
                this.NavigationService!.Navigate(passwordPage);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061140399))) {
                // The dialog mode follows the user's current Enable2FA flag. The list is rebuilt
                // only when the dialog returns true and reports isVerified, so a cancelled dialog
                // leaves the rows as they were.
                VerificationWindow verificationWindow = new VerificationWindow(service.GetCurrentUser().Enable2FA ? DialogMode.TwoFactorOn : DialogMode.TwoFactorOff);
                verificationWindow.Owner = Window.GetWindow(this);
                bool? flag = verificationWindow.ShowDialog();
                if (flag == true && verificationWindow.isVerified) {
                    LoadSettings();
                }

                return;
            }

            // A match here returns at once, so a click on this row does nothing.
            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061140790))) {
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061141343))) {
                // ValidateSession is async void and not awaited, so this handler returns before
                // the session is cleared.
                ValidateSession();
                return;
            }

            // This branch and the three after it each open a WebViewPage2 titled with the row
            // name. Each starts loading its own AppPaths root without awaiting, then navigates at
            // once, so the page can appear before loading ends.
            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061141074))) {
                WebViewPage2 imagePage = new WebViewPage2(item.Name);
                imagePage.OpenUrlAsync(AppPaths.ServerImageRoot, string.Empty);
                NavigationService!.Navigate(imagePage);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061140888))) {
                WebViewPage2 supportPage = new WebViewPage2(item.Name);
                supportPage.OpenUrlAsync(AppPaths.ServerSupportRoot, string.Empty);
                NavigationService!.Navigate(supportPage);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061141027))) {
                WebViewPage2 dataPage = new WebViewPage2(item.Name);
                dataPage.OpenUrlAsync(AppPaths.ServerDataRoot, string.Empty);
                NavigationService!.Navigate(dataPage);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061141067))) {
                WebViewPage2 updatePage = new WebViewPage2(item.Name);
                updatePage.OpenUrlAsync(AppPaths.ServerUpdateRoot, string.Empty);
                NavigationService!.Navigate(updatePage);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061145495))) {
                HelpDialog helpDialog = new HelpDialog();
                helpDialog.Owner = Window.GetWindow(this);
                helpDialog.ShowDialog();
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061141913))) {
                // Same route as the first ConnectionItem branch, except BackRequested receives
                // QuaternaryKey.
                returnKey = KeyNames.QuaternaryKey;
                OnBackClick(sender, e);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061134882))) {
                WebViewPage2 adminPage = new WebViewPage2(item.Name);
                // Email and user name come from two separate GetCurrentUser calls and go in the
                // second argument of OpenUrlAsync. The first argument joins ServerApiRoot with a
                // label.
                string userInfo = string.Format("メールアドレス：{0}　　ユーザー：{1}", service.GetCurrentUser().Email, service.GetCurrentUser().UserName);
                adminPage.OpenUrlAsync(AppPaths.ServerApiRoot + "　　ユーザー管理者画面", userInfo);
                NavigationService!.Navigate(adminPage);
                return;
            }

            // The Facebook, Line, Apple and Google rows share one rule. If the provider's IsMatch
            // flag is set, the change is refused with a message. With two-factor on, a confirm
            // dialog must return true with a non-null, non-empty newEmail, which is passed to the
            // consent page. With two-factor off, the consent page opens with an empty string. In
            // every other case nothing opens.
            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061135038))) {
                if (service.GetCurrentUser().IsMatchFacebook) {
                    CustomMessageBox.Show("ユーザーは健診期間中のため変更できません");
                }
                else if (service.GetCurrentUser().Enable2FA) {
                    VerificationWindow facebookDialog = new VerificationWindow(DialogMode.Confirm);
                    facebookDialog.Owner = Window.GetWindow(this);
                    bool? flag = facebookDialog.ShowDialog();
                    // One combined guard here; it has the same effect as the nested checks in the
                    // branches that follow.
                    if (flag != true || facebookDialog.newEmail == null || facebookDialog.newEmail.IsEmpty()) {
                        return;
                    }

                    OpenConsentPage("Facebook", facebookDialog.newEmail);
                }
                else {
                    OpenConsentPage("Facebook", string.Empty);
                }

                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061135096))) {
                if (service.GetCurrentUser().IsMatchLine) {
                    CustomMessageBox.Show("ユーザーは健診期間中のため変更できません");
                    return;
                }

                if (service.GetCurrentUser().Enable2FA) {
                    VerificationWindow lineDialog = new VerificationWindow(DialogMode.Confirm);
                    lineDialog.Owner = Window.GetWindow(this);
                    bool? flag = lineDialog.ShowDialog();
                    if (flag == true && lineDialog.newEmail != null) {
                        if (!lineDialog.newEmail.IsEmpty()) {
                            OpenConsentPage("Line", lineDialog.newEmail);
                            return;
                        }
                    }
                }
                else {
                    OpenConsentPage("Line", string.Empty);
                }

                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061135007))) {
                if (service.GetCurrentUser().IsMatchApple) {
                    CustomMessageBox.Show("ユーザーは健診期間中のため変更できません");
                    return;
                }

                if (service.GetCurrentUser().Enable2FA) {
                    VerificationWindow appleDialog = new VerificationWindow(DialogMode.Confirm);
                    appleDialog.Owner = Window.GetWindow(this);
                    bool? flag = appleDialog.ShowDialog();
                    if (flag == true && appleDialog.newEmail != null) {
                        if (!appleDialog.newEmail.IsEmpty()) {
                            OpenConsentPage("Apple", appleDialog.newEmail);
                            return;
                        }
                    }
                }
                else {
                    OpenConsentPage("Apple", string.Empty);
                }

                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061135066))) {
                if (service.GetCurrentUser().IsMatchGoogle) {
                    CustomMessageBox.Show("ユーザーは健診期間中のため変更できません");
                    return;
                }

                if (service.GetCurrentUser().Enable2FA) {
                    VerificationWindow googleDialog = new VerificationWindow(DialogMode.Confirm);
                    googleDialog.Owner = Window.GetWindow(this);
                    bool? flag = googleDialog.ShowDialog();
                    if (flag == true && googleDialog.newEmail != null) {
                        if (!googleDialog.newEmail.IsEmpty()) {
                            OpenConsentPage("Google", googleDialog.newEmail);
                            return;
                        }
                    }
                }
                else {
                    OpenConsentPage("Google", string.Empty);
                }

                return;
            }

            // Last ConnectionItem case; a name that matches no check up to here ends the click.
            if (item.Name != StringExtensions.Translate(CallerCheck.GetText(1061135432))) {
                return;
            }

            WebViewPage2 logPage = new WebViewPage2(item.Name);
            // The log page's first argument joins LogFolderName and the current access token with
            // a full-width space separator.
            logPage.OpenUrlAsync(AppPaths.LogFolderName + "　　" + service.GetAccessToken(), string.Empty);
            NavigationService!.Navigate(logPage);
        }
        else {
            // Contexts that are neither ConnectionItem nor NamedOption end here.
            if (!(dataContext is NamedOption)) {
                return;
            }

            NamedOption loadingItem = dataContext as NamedOption;
            // The picker branches share one shape. Each fills an ItemPickerDialog, shows it
            // modally and returns on anything but true, then saves the choice through the service
            // and formats the row's option text. Fixed indexes into GetOptionItems and
            // GetAppOptionItems rely on the order in which the view model builds those lists.
            if (loadingItem.Name == StringExtensions.Translate(CallerCheck.GetText(1061139194))) {
                ItemPickerDialog displayPicker = new ItemPickerDialog(loadingItem.Name);
                displayPicker.Owner = Window.GetWindow(this);
                // Six choices; the selected name itself, not its position, is passed to
                // SetSortBookByAsync, and that call is not awaited.
                string[] items = new string[6] { DisplayStrings.CaptionKey, DisplayStrings.NoticeKey, DisplayStrings.ErrorKey, DisplayStrings.WarningKey, DisplayStrings.InfoKey, DisplayStrings.PromptKey };
                displayPicker.LoadItems(items);
                bool? flag = displayPicker.ShowDialog();
                if (flag != true) {
                    return;
                }

                service.SetSortBookByAsync(displayPicker.GetSelectedName());
                viewModel.GetOptionItems()[0].Option = string.Format(CallerCheck.GetText(1061137877), displayPicker.GetSelectedName());
                returnKey = KeyNames.TertiaryKey;
                return;
            }

            if (loadingItem.Name == StringExtensions.Translate(CallerCheck.GetText(1061138963))) {
                ItemPickerDialog sizePicker = new ItemPickerDialog(loadingItem.Name);
                sizePicker.Owner = Window.GetWindow(this);
                string[] items2 = new string[3]
                {
                    LabelMapper.MapToCanonical(CallerCheck.anw(1061143204)),
                    LabelMapper.MapToCanonical(CallerCheck.anw(1061143208)),
                    LabelMapper.MapToCanonical(CallerCheck.anw(1061143256))
                };
                sizePicker.LoadItems(items2);
                bool? flag = sizePicker.ShowDialog();
                if (flag != true) {
                    return;
                }

                // The picker shows canonical labels; the choice is mapped back with MapToLegacy
                // before saving, so the two LabelMapper methods have to round-trip.
                string defaultMaxFileSize = LabelMapper.MapToLegacy(sizePicker.GetSelectedName());
                service.SetSortSeriesByAsync(defaultMaxFileSize);
                viewModel.GetOptionItems()[1].Option = string.Format(CallerCheck.GetText(1061137877), sizePicker.GetSelectedName());
                returnKey = KeyNames.TertiaryKey;
                return;
            }

            if (loadingItem.Name == StringExtensions.Translate(CallerCheck.GetText(1061142052))) {
                ItemPickerDialog modePicker = new ItemPickerDialog(loadingItem.Name);
                modePicker.Owner = Window.GetWindow(this);
                string[] items3 = new string[3]
                {
                    ModeLabels.ToLabel(0),
                    ModeLabels.ToLabel(1),
                    ModeLabels.ToLabel(2)
                };
                modePicker.LoadItems(items3);
                bool? flag = modePicker.ShowDialog();
                if (flag != true) {
                    return;
                }

                // ModeLabels maps the numbers 0 to 2 to labels. FromLabel turns the choice back
                // into the number sent to SetPreferredReadingFormatAsync, and this branch leaves
                // returnKey unchanged.
                int defaultMaxUploadCount = ModeLabels.FromLabel(modePicker.GetSelectedName());
                service.SetPreferredReadingFormatAsync(defaultMaxUploadCount);
                viewModel.GetOptionItems()[2].Option = string.Format(CallerCheck.GetText(1061137877), modePicker.GetSelectedName());
                return;
            }

            if (loadingItem.Name == StringExtensions.Translate(CallerCheck.GetText(1061114972))) {
                ItemPickerDialog statusPicker = new ItemPickerDialog(loadingItem.Name);
                statusPicker.Owner = Window.GetWindow(this);
                string[] items4 = new string[3]
                {
                    StatusMapper.StatusToText(0),
                    StatusMapper.StatusToText(1),
                    StatusMapper.StatusToText(2)
                };
                statusPicker.LoadItems(items4);
                bool? flag = statusPicker.ShowDialog();
                if (flag != true) {
                    return;
                }

                // Status 2 must be confirmed in a dialog, while any other status is saved at once.
                // If the dialog ends without IsConfirmed, flag2 is false and neither the service
                // nor the row changes. This branch updates loadingItem directly rather than by
                // index.
                int num = StatusMapper.TextToStatus(statusPicker.GetSelectedName());
                bool flag2 = true;
                if (num == 2) {
                    ConfirmDialog2 confirmDialog = new ConfirmDialog2(StringExtensions.Translate("1CA72C4E"), StringExtensions.Translate("ヒトへ反応するＡＩ心電図計測を選択なさいました。\r\nその場合、マウロゴの判定を選択する必要はありません。\n\nこのまま選択するとすべての項目が黒字になりますが、よろしいですか？"));
                    confirmDialog.SetButtonTexts(StringExtensions.Translate("はい"), StringExtensions.Translate("¥1:¥1_1¥1:1:1:1¥1"));
                    confirmDialog.Owner = Window.GetWindow(this);
                    confirmDialog.ShowDialog();
                    flag2 = confirmDialog.IsConfirmed;
                }

                if (flag2) {
                    service.SetMarkAsFinishOptionAsync(num);
                    loadingItem.Option = string.Format(CallerCheck.GetText(1061137877), statusPicker.GetSelectedName());
                }

                return;
            }

            // The first choice opens a folder browser and runs the worker only on OK with a
            // non-blank path. The second runs the worker with AppPaths.GetFallbackPath. The busy
            // panel hides the grid while the worker runs, so the row cannot be clicked again until
            // it ends; RunWorkerAsync throws on a busy worker.
            if (loadingItem.Name == StringExtensions.Translate(CallerCheck.GetText(1061138982))) {
                ItemPickerDialog folderPicker = new ItemPickerDialog(loadingItem.Name);
                folderPicker.Owner = Window.GetWindow(this);
                string[] items5 = new string[2] { CallerCheck.GetText(1061114992), CallerCheck.GetText(1061120921) };
                folderPicker.LoadItems(items5);
                bool? flag = folderPicker.ShowDialog();
                if (flag != true) {
                    return;
                }

                if (folderPicker.GetSelectedName() == CallerCheck.GetText(1061114992)) {
                    // The Windows Forms dialog is disposed by the using block whatever the user
                    // picks.
                    using (System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog()) {
                        if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(folderDialog.SelectedPath)) {
                            busyPanel.Visibility = Visibility.Visible;
                            contentGrid.Visibility = Visibility.Hidden;
                            worker.RunWorkerAsync(folderDialog.SelectedPath);
                        }
                    }
                }
                else {
                    busyPanel.Visibility = Visibility.Visible;
                    contentGrid.Visibility = Visibility.Hidden;
                    worker.RunWorkerAsync(AppPaths.GetFallbackPath());
                }

                loadingItem.Option = AppPaths.GetDatabaseFolder();
                return;
            }

            if (loadingItem.Name == StringExtensions.Translate(CallerCheck.GetText(1061145480))) {
                ItemPickerDialog languagePicker = new ItemPickerDialog(loadingItem.Name);
                languagePicker.Owner = Window.GetWindow(this);
                _ = service.GetCurrentUser().LanguageMode;
                string[] items6 = new string[2]
                {
                    CallerCheck.GetText(1061120934),
                    "English"
                };
                languagePicker.LoadItems(items6);
                bool? flag = languagePicker.ShowDialog();
                if (flag != true) {
                    return;
                }

                int num2 = 0;
                string text = "";
                // Accepts either the literal Japanese name or the text the picker was filled with;
                // any other choice, English included, gives mode 1.
                if (languagePicker.GetSelectedName() == "日本語" || languagePicker.GetSelectedName() == CallerCheck.GetText(1061120934)) {
                    num2 = 0;
                    text = "日本語";
                }
                else {
                    num2 = 1;
                    text = "English";
                }

                // After the mode is saved, the language manager's cached texts are cleared and
                // settingsList is refreshed so bound rows read their values again. The first app
                // option row shows the chosen language name.
                service.SetLanguageModeAsync(num2);
                ServiceRegistry.GetLanguageManager().ClearText();
                viewModel.GetAppOptionItems()[0].Option = string.Format(CallerCheck.GetText(1061137877), text);
                settingsList.Items.Refresh();
                returnKey = KeyNames.QuinaryKey;
                return;
            }

            if (loadingItem.Name == StringExtensions.Translate(CallerCheck.GetText(1061138445))) {
                ItemPickerDialog translationPicker = new ItemPickerDialog(loadingItem.Name);
                translationPicker.Owner = Window.GetWindow(this);
                _ = service.GetCurrentUser().LanguageMode;
                // The as cast yields null when the current application is not MainApplication, and
                // the app.Core access below would then throw.
                MainApplication app = System.Windows.Application.Current as MainApplication;
                // When app.Core.Watching is true, a third choice is listed first; otherwise only
                // two are offered. After the dialog, the chosen label is mapped back to its
                // untranslated key, and a choice matching neither of the first two checks takes
                // the last assignment.
                if (app.Core.Watching) {
                    string[] items7 = new string[3]
                    {
                        StringExtensions.Translate("5EF65CD2"),
                        StringExtensions.Translate("72336677"),
                        StringExtensions.Translate("1AD50396")
                    };
                    translationPicker.LoadItems(items7);
                }
                else {
                    string[] items8 = new string[2]
                    {
                        StringExtensions.Translate("72336677"),
                        StringExtensions.Translate("1AD50396")
                    };
                    translationPicker.LoadItems(items8);
                }

                bool? flag = translationPicker.ShowDialog();
                if (flag != true) {
                    return;
                }

                string text;
                if (translationPicker.GetSelectedName() == StringExtensions.Translate("5EF65CD2")) {
                    text = "5EF65CD2";
                }
                else if (translationPicker.GetSelectedName() == StringExtensions.Translate("1AD50396")) {
                    text = "1AD50396";
                }
                else {
                    text = "72336677";
                }

                service.SetSystemThemeAsync(text);
                // The row is found by name, so a missing row is skipped instead of throwing. It
                // stores the untranslated key, not the label, before the list is refreshed and
                // app.Core.ScheduleRefresh is called.
                NamedOption translationItem = viewModel.GetAppOptionItems().FirstOrDefault(x => x.Name == StringExtensions.Translate(CallerCheck.GetText(1061138445)));
                if (translationItem != null) {
                    translationItem.Option = text;
                }

                settingsList.Items.Refresh();
                app.Core.ScheduleRefresh();
                return;
            }

            if (!(loadingItem.Name == StringExtensions.Translate(CallerCheck.GetText(1061135705)))) {
                return;
            }

            ItemPickerDialog cachePicker = new ItemPickerDialog(loadingItem.Name);
            cachePicker.Owner = Window.GetWindow(this);
            _ = service.GetCurrentUser().LanguageMode;
            // Both totals are awaited before the picker opens. Each entry is a label, a separator
            // and the size text, which is why the choice is matched below with Contains rather
            // than equality.
            string databaseSize = await FileSizeHelper.GetTotalSizeAsync(new string[] { AppPaths.GetEncodedDatabasePath() });
            string cacheSize = await FileSizeHelper.GetTotalSizeAsync(viewModel.GetStoragePaths());
            string[] items9 = new string[2]
            {
                StringExtensions.Translate(CallerCheck.GetText(1061134549)) + CallerCheck.GetText(1061120937) + databaseSize,
                StringExtensions.Translate(CallerCheck.GetText(1061134541)) + CallerCheck.GetText(1061120937) + cacheSize
            };
            cachePicker.LoadItems(items9);
            bool? cacheResult = cachePicker.ShowDialog();
            if (cacheResult == true) {
                List<string> folders = new List<string>();
                // Only one of the two sets is added: the database path or the storage paths. If
                // neither label is found, the list stays empty and nothing is cleared, but the
                // option is still refreshed and returnKey set.
                if (cachePicker.GetSelectedName().Contains(StringExtensions.Translate(CallerCheck.GetText(1061134549)))) {
                    folders.Add(AppPaths.GetEncodedDatabasePath());
                }
                else if (cachePicker.GetSelectedName().Contains(StringExtensions.Translate(CallerCheck.GetText(1061134541)))) {
                    folders.AddRange(viewModel.GetStoragePaths());
                }

                foreach (string folder in folders.ToArray()) {
                    FileSizeHelper.ClearDirectory(folder);
                }

                // Not awaited, so returnKey is set before the storage option has been updated.
                viewModel.UpdateStorageOptionAsync();
                returnKey = KeyNames.QuinaryKey;
            }
        }
    }

    /// <summary>
    /// Maps a toggle row's name to one service setter; all but the last receive 1 or 0 from IsOn,
    /// and the last receives the bool itself. The sender must be a ToggleSwitch, since the as cast
    /// gives null and reading DataContext would then throw. Toggles never change returnKey.
    /// </summary>
    private void OnToggleClick(object sender, MouseButtonEventArgs e) {
        ToggleSwitch toggle = sender as ToggleSwitch;
        object dataContext = toggle.DataContext;
        if (dataContext is SwitchItemViewModel) {
            SwitchItemViewModel item = dataContext as SwitchItemViewModel;
            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061138830))) {
                service.SetSyncAcrossDeviceAsync(toggle.IsOn() ? 1 : 0);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061140163))) {
                service.SetVerticalScrollAsync(toggle.IsOn() ? 1 : 0);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061140158))) {
                service.SetAnonymousReviewAsync(toggle.IsOn() ? 1 : 0);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061139040))) {
                service.SetSyncReadingPageAsync(toggle.IsOn() ? 1 : 0);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061142277))) {
                service.SetReaderTransitionAsync(toggle.IsOn() ? 1 : 0);
                return;
            }

            if (item.Name == StringExtensions.Translate(CallerCheck.GetText(1061142464))) {
                service.SetOriginalFontAsync(toggle.IsOn());
            }
        }
    }

    /// <summary>
    /// Calls ClearSessionAsync. On success it goes to the login page and then removes the back
    /// entry, so Back cannot return to settings. RemoveBackEntry has to come after Navigate.
    /// </summary>
    private async void ValidateSession() {
        // On failure only a message is shown and the page stays where it is.
        FluentResults.Result result = await service.ClearSessionAsync();
        if (result.IsSuccess) {
            LoginPage loginPage = new LoginPage();
            var nav = NavigationService;
            // The handler is declared as null first so the lambda can refer to itself and
            // unsubscribe. It runs once, on the first Navigated after this navigation, so
            // RemoveBackEntry drops the settings entry.
            NavigatedEventHandler handler = null;
            handler = (s, args) => {
                nav.Navigated -= handler;
                nav.RemoveBackEntry();
            };
            nav.Navigated += handler;
            nav.Navigate(loginPage);
        }
        else {
            MessageBox.Show(CallerCheck.GetText(1061120991));
        }
    }

    /// <summary>
    /// Title and filter come from text ids. A confirmed file goes to UploadPictureAsync without
    /// awaiting; a cancelled dialog does nothing.
    /// </summary>
    private void OnChangePictureClick(object sender, RoutedEventArgs e) {
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Title = CallerCheck.GetText(1061120844);
        dialog.Filter = CallerCheck.GetText(1061120869);
        if (dialog.ShowDialog() == true) {
            UploadPictureAsync(dialog.FileName);
        }
    }

    /// <summary>
    /// The token is read before encoding. An encoding exception, such as an unreadable file, shows
    /// its message and stops before any upload. A failed upload shows nothing and leaves returnKey
    /// alone, while success refreshes the profile and sets SenaryKey.
    /// </summary>
    public async void UploadPictureAsync(string imagePath) {
        string token = service.GetAccessToken();
        string encodedImage;
        try {
            encodedImage = EncodeImageBase64(imagePath);
        }
        catch (Exception ex) {
            MessageBox.Show(ex.Message);
            return;
        }
        FluentResults.Result result = await service.UpdatePictureAsync(token, encodedImage);

        if (result.IsSuccess) {
            viewModel.RefreshUserProfile();
            returnKey = KeyNames.SenaryKey;
        }
    }

    /// <summary>
    /// Makes a square image: sources wider than 1120 go to 1124 by 1124, narrower ones use their
    /// own width as the side. Width 1120 gives 1120, while 1121 gives 1124. The bytes from
    /// ImageConverter become Base64. The MIME type is the Content Type value of the file
    /// extension's registry key, or null when that key or value is missing, and a format text joins
    /// both.
    /// </summary>
    public string EncodeImageBase64(string imagePath) {
        Bitmap bitmap = new Bitmap(DrawingImage.FromFile(imagePath));
        DrawingImage cropped;
        if (bitmap.Size.Width > 1120) {
            cropped = CropToSize(bitmap, new System.Drawing.Size(1124, 1124));
        }
        else {
            cropped = CropToSize(bitmap, new System.Drawing.Size(bitmap.Size.Width, bitmap.Size.Width));
        }

        string base64 = Convert.ToBase64String((byte[])new ImageConverter().ConvertTo(cropped, typeof(byte[])));
        string mimeType = Registry.ClassesRoot.OpenSubKey(System.IO.Path.GetExtension(imagePath))?.GetValue("Content Type") as string;
        return string.Format(CallerCheck.GetText(1061120727), mimeType, base64);
    }

    /// <summary>
    /// Takes the largest centred region with the target's aspect ratio and scales it into a new
    /// bitmap. For 800 by 600 into 800 by 800, the ratios are 0.75 and 1, so min is 0.75 and the
    /// crop is 600 by 600 at x 100, y 0, scaled up bicubically. For 2000 by 1000 into 1124, the
    /// ratio is about 0.89, giving a 1000 square at x 500.
    /// </summary>
    private static DrawingImage CropToSize(DrawingImage source, System.Drawing.Size size) {
        int sourceWidth = source.Width;
        int sourceHeight = source.Height;
        float heightRatio = (float)sourceHeight / size.Height;
        float widthRatio = (float)sourceWidth / size.Width;
        float ratio = Math.Min(heightRatio, widthRatio);
        int cropHeight = Convert.ToInt32(size.Height * ratio);
        int cropWidth = Convert.ToInt32(size.Width * ratio);
        int cropX = (sourceWidth - cropWidth) / 2;
        int cropY = (sourceHeight - cropHeight) / 2;
        Rectangle sourceRect = new Rectangle(cropX, cropY, cropWidth, cropHeight);
        Bitmap result = new Bitmap(size.Width, size.Height);
        Rectangle targetRect = new Rectangle(0, 0, result.Width, result.Height);
        using (Graphics graphics = Graphics.FromImage(result)) {
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            graphics.DrawImage(source, targetRect, sourceRect, GraphicsUnit.Pixel);
        }

        return result;
    }

    /// <summary>
    /// Refreshes the user with the current token and a null second argument; OnLoaded does not wait
    /// for it to finish.
    /// </summary>
    private async void RefreshUser() {
        string token = service.GetAccessToken();
        await service.RefreshUserAsync(token, null);
    }

    /// <summary>
    /// Loaded can run more than once, for example when coming back from a page opened here. At most
    /// one browser message is shown, and LastMessage is cleared so it appears once. The consent
    /// message is shown separately and IsRunning is reset, using the ApplicationId of the last
    /// consent page.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e) {
        RefreshUser();
        if (BrowserPage2.IsSignInFlow) {
            CustomMessageBox.Show("実行中のため、しばらくお待ち下さい");
        }
        else if (BrowserPage2.LastMessage != string.Empty) {
            CustomMessageBox.Show(BrowserPage2.LastMessage);
            BrowserPage2.LastMessage = string.Empty;
        }

        if (WebConsentPage.IsRunning) {
            WebConsentPage.IsRunning = false;
            CustomMessageBox.Show("メールが送信されました." + "\n" + consentPage.ApplicationId + "宛にお送りしたメールに記載されているＩＤとパスワードによりログインした後" + "\n" + "ご利用者様管理に登録されているメールアドレス宛にお送りしたメールに記載されているワンタイムパスワードを" + "\n" + "入力してログインしてください。");
        }
    }

    /// <summary>
    /// When the profile image fails to load, the first profile item's ImagePath is replaced with a
    /// fixed value.
    /// </summary>
    private void OnImageFailed(object sender, ExceptionRoutedEventArgs e) {
        viewModel.GetProfileItems()[0].ImagePath = "¥3B0D7C¥1A987B124B10D¥47D504A1421C¥621530¥3873C2¥D1E¥383E25D¥72A91AE21236";
    }
}
