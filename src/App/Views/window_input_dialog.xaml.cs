/*
 * Dialog that shows a title and a message and collects input in a plain text box or, after
 * ShowPasswordBox, in a password box; callers read the result with GetText or GetPassword.
 */
using System.ComponentModel;
using System.Windows;
using valtara;


namespace App.Views
{
    public sealed partial class PasswordPromptWindow : System.Windows.Window
    {
        public PasswordPromptWindow()
        {
            InitializeComponent();
        }

        public PasswordPromptWindow(string title, string message, System.Windows.Window owner)
        {
            InitializeComponent();
            Owner = owner;
            Title = title;
            messageText.Text = message;
            titleTextBlock.Text = title;
        }

        /// <summary>
        /// Swaps which input is visible; GetText and GetPassword each read their own box whichever
        /// one is shown.
        /// </summary>
        public void ShowPasswordBox()
        {
            passwordBox.Visibility = System.Windows.Visibility.Visible;
            plainTextBox.Visibility = System.Windows.Visibility.Collapsed;
        }

        public string GetText()
        {
            return plainTextBox.Text;
        }

        public void SetText(string text)
        {
            plainTextBox.Text = text;
        }

        public string GetPassword()
        {
            return passwordBox.Password;
        }

        public void SetPassword(string password)
        {
            passwordBox.Password = password;
        }


        private void ConfirmButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult to true closes a window opened with ShowDialog and makes that
            // call return true.
            DialogResult = new bool?(true);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so ShowDialog returns false.
            Close();
        }
    }
}
