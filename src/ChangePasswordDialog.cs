using System.Windows;
using System.Windows.Controls;
using FluentResults;
using valtara.Business;

namespace App.Views
{
    /// <summary>
    /// Asked after a sign-in with a temporary token: the user sets a new password for the account,
    /// through the account provider's password change. Choice is Ok only when the change succeeded.
    /// </summary>
    public sealed class ChangePasswordDialog : Window
    {
        public DialogChoice Choice = DialogChoice.Cancel;

        private readonly string tempToken;
        private readonly IBookRepository accountProvider = ServiceRegistry.GetAccountProvider();
        private readonly PasswordBox newPasswordBox = new PasswordBox { Margin = new Thickness(0, 8, 0, 8) };
        private readonly TextBlock messageText = new TextBlock { TextWrapping = TextWrapping.Wrap };

        public ChangePasswordDialog(string tempToken, string email)
        {
            this.tempToken = tempToken;
            Title = email;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button okButton = new Button { Content = "OK", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right };
            okButton.Click += OnOkClick;
            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = email });
            panel.Children.Add(newPasswordBox);
            panel.Children.Add(messageText);
            panel.Children.Add(okButton);
            Content = panel;
        }

        private async void OnOkClick(object sender, RoutedEventArgs e)
        {
            Result result = await accountProvider.ChangePasswordAsync(tempToken, string.Empty, newPasswordBox.Password, 0);
            if (result.IsSuccess)
            {
                Choice = DialogChoice.Ok;
                DialogResult = true;
                return;
            }
            messageText.Text = ((Failure)result.Errors[0]).UserMessage();
        }
    }
}
