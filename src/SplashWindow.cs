using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    /// <summary>
    /// Small window shown while a bundled installer runs: a message and a progress bar.
    /// </summary>
    public sealed class SplashWindow : Window
    {
        private readonly TextBlock messageText = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) };
        private readonly ProgressBar progressBar = new ProgressBar { Height = 16 };

        public SplashWindow()
        {
            Width = 360;
            SizeToContent = SizeToContent.Height;
            WindowStyle = WindowStyle.ToolWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(messageText);
            panel.Children.Add(progressBar);
            Content = panel;
        }

        public void SetMessage(string message)
        {
            messageText.Text = message;
        }

        public void SetProgress(int value)
        {
            progressBar.Value = value;
        }

        public void SetMaximum(int value)
        {
            progressBar.Maximum = value;
        }
    }
}
