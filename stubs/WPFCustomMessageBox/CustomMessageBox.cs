// Stand-in for the WPFCustomMessageBox package (not served here): the calls the program makes, handed on
// to WPF's MessageBox. WPF's box has no custom button texts, so the given texts are not shown.
using System.Windows;

namespace WPFCustomMessageBox
{
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return MessageBox.Show(messageBoxText);
        }

        public static MessageBoxResult ShowOK(string messageBoxText, string caption, string okButtonText)
        {
            return MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK);
        }

        public static MessageBoxResult ShowYesNo(string messageBoxText, string caption, string yesButtonText, string noButtonText)
        {
            return MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo);
        }
    }
}
