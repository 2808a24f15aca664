using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// The settings help row: the program's description and version, with a close button.
    /// </summary>
    public sealed class HelpDialog : Window
    {
        public HelpDialog()
        {
            Title = AppPaths.GetAssemblyDescription();
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Button closeButton = new Button { Content = "OK", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right };
            closeButton.Click += (sender, e) => Close();
            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = AppPaths.GetAssemblyDescription(), FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = AppPaths.AppVersion, Margin = new Thickness(0, 6, 0, 14) });
            panel.Children.Add(closeButton);
            Content = panel;
        }
    }
}
