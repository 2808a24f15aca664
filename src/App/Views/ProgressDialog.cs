using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace App.Views;

/// <summary>
/// Interaction logic for ProgressDialog.xaml
/// </summary>
public sealed partial class ProgressDialog: Window {
    public ProgressDialog() {
        InitializeComponent();
    }

    /// <summary>
    /// 로딩 메시지변경
    /// </summary>
    /// <param name="message"></param>
    public void SetMessage(string message) {
        MessageBlock.Text = message;
    }

    /// <summary>
    /// x버튼으로 종료를 하지 못하도록 방지
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnClosing(object sender, CancelEventArgs e) {
        // Cancelling the close and hiding keeps the instance reusable. This applies to any close
        // request, not only the title-bar button.
        e.Cancel = true;
        Visibility = Visibility.Hidden;
    }
}
