/*
 * Two-button modal confirm window. The constructors fill in the title, the message and the default
 * button captions, and SetButtonTexts can replace the captions. Both clicks set DialogResult to
 * true, so callers must read IsConfirmed to know which button was pressed.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Views;

/// <summary>
/// Interaction logic for ConfirmDialog2.xaml
/// </summary>
public sealed partial class ConfirmDialog2: Window {
    /// <summary>
    /// Stays false until the confirm button is clicked, and the cancel handler sets it false
    /// explicitly.
    /// </summary>
    public bool IsConfirmed;

    public ConfirmDialog2() {
        InitializeComponent();
        TitleText.Text = "SSA5tuYACApAc2oOBcly";
        MessageText.Text = "SSA5tuYACApMVGw=";
        SetDefaultButtonTexts();
    }

    public ConfirmDialog2(string title, string message) {
        InitializeComponent();
        TitleText.Text = title;
        MessageText.Text = message;
        SetDefaultButtonTexts();
    }

    private void SetDefaultButtonTexts() {
        CancelButton.Content = StringExtensions.Translate("SSA5tuYADEpOA2FQHZlVyg==");
        ConfirmButton.Content = StringExtensions.Translate("SSA5tuYACChnNmBQAw==");
    }

    /// <summary>
    /// buttonOne captions ConfirmButton and buttonTwo captions CancelButton. Call this after
    /// construction, because the constructors apply the defaults.
    /// </summary>
    public void SetButtonTexts(string buttonOne, string buttonTwo) {
        ConfirmButton.Content = buttonOne;
        CancelButton.Content = buttonTwo;
    }

    //첫번째 버튼 클릭
    private void CancelButton_Click(object sender, RoutedEventArgs e) {
        IsConfirmed = false;
        DialogResult = true;
    }

    //두번째 버튼 클릭
    private void ConfirmButton_Click(object sender, RoutedEventArgs e) {
        IsConfirmed = true;
        DialogResult = true;
    }
}
