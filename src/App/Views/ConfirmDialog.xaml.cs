/*
 * Shows a modal question with a checkbox and records which button closed it. Yes and No each store
 * their own message string together with the checkbox state, while Cancel stores nothing. Every
 * button sets DialogResult to true, so callers tell the outcomes apart through GetMessage and
 * IsConfirmed rather than through the ShowDialog return value.
 */
namespace App.Views
{
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
public sealed partial class ConfirmDialog : Window
{
    private string message = string.Empty;

    private bool confirmed;

    public ConfirmDialog()
    {
        this.InitializeComponent();
        this.ApplyTexts();
    }

    public string GetMessage()
    {
        return this.message;
    }

    public void SetMessage(string message)
    {
        this.message = message;
    }

    public bool IsConfirmed()
    {
        return this.confirmed;
    }

    public void SetConfirmed(bool confirmed)
    {
        this.confirmed = confirmed;
    }

    private void ApplyTexts()
    {
        this.titleBlock.Text = StringExtensions.Translate(CallerCheck.GetString(1061142052));
        this.messageBlock.Text = StringExtensions.Translate(CallerCheck.GetString(1061136259));
        this.confirmCheckBox.Content = StringExtensions.Translate(CallerCheck.GetString(1061136354));
    }

    private void OnYesClick(object sender, RoutedEventArgs e)
    {
        this.SetMessage(CallerCheck.GetString(1061099872));
        // A checkbox left in the null state counts as unchecked.
        this.SetConfirmed(this.confirmCheckBox.IsChecked.GetValueOrDefault());
        base.DialogResult = new bool?(true);
    }

    private void OnNoClick(object sender, RoutedEventArgs e)
    {
        this.SetMessage(CallerCheck.GetString(1061099670));
        this.SetConfirmed(this.confirmCheckBox.IsChecked.GetValueOrDefault());
        base.DialogResult = new bool?(true);
    }

    private void OnCancelClick(object sender, RoutedEventArgs e)
    {
        // Leaves the message empty and confirmed false unless they were set earlier, which is how
        // a caller detects cancel.
        base.DialogResult = new bool?(true);
    }
}
}
