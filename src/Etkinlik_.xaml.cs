using App.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public sealed class TitleBarPage : Page
{
    public TitleBarPage()
    {
    }
    /// <summary>
    /// A left double click toggles maximize; a single left press drags the main window. The cast
    /// assumes the main window is a MainWindow2.
    /// </summary>
    public void HandleTitleBarMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
        {
            if (e.ClickCount == 2)
                ((MainWindow2)Application.Current.MainWindow).ToggleMaximize();
            else
                Application.Current.MainWindow.DragMove();
        }
    }
}
