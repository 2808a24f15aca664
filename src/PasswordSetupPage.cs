using System.Windows;
using System.Windows.Controls;
using FluentResults;
using valtara.Business;

namespace App.Views
{
    /// <summary>
    /// Settings row "password": the current and the new password, sent through the account provider's
    /// password change with the user's token; back to settings when it succeeds.
    /// </summary>
    public sealed class PasswordSetupPage : Page
    {
        private readonly IAsyncOperations hostProvider = ServiceRegistry.GetHostProvider();
        private readonly IBookRepository accountProvider = ServiceRegistry.GetAccountProvider();
        private readonly PasswordBox currentPasswordBox = new PasswordBox { Margin = new Thickness(0, 8, 0, 0) };
        private readonly PasswordBox newPasswordBox = new PasswordBox { Margin = new Thickness(0, 8, 0, 8) };
        private readonly TextBlock messageText = new TextBlock { TextWrapping = TextWrapping.Wrap };

        public PasswordSetupPage()
        {
            Button backButton = new Button { Content = "←", MinWidth = 40, HorizontalAlignment = HorizontalAlignment.Left };
            backButton.Click += (sender, e) => NavigationService.GoBack();
            Button okButton = new Button { Content = "OK", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right };
            okButton.Click += OnOkClick;
            StackPanel panel = new StackPanel { Margin = new Thickness(20), MaxWidth = 360 };
            panel.Children.Add(backButton);
            panel.Children.Add(currentPasswordBox);
            panel.Children.Add(newPasswordBox);
            panel.Children.Add(messageText);
            panel.Children.Add(okButton);
            Content = panel;
        }

        private async void OnOkClick(object sender, RoutedEventArgs e)
        {
            Result result = await accountProvider.ChangePasswordAsync(hostProvider.GetAccessToken(), currentPasswordBox.Password, newPasswordBox.Password, 0);
            if (result.IsSuccess)
            {
                NavigationService.GoBack();
                return;
            }
            messageText.Text = ((Failure)result.Errors[0]).UserMessage();
        }
    }
}
