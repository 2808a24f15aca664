using System.Windows;
using System.Windows.Controls;
using valtara.Business.Consent.Model;

namespace App.Views
{
    /// <summary>
    /// Lists each consent of the model with a check box that sets its AcceptStatus. Accepting with every
    /// box ticked sets the accepted status text that ConsentWindow checks.
    /// </summary>
    public sealed class ConsentDialog : Window
    {
        private readonly ConsentModel consentModel;
        private string statusText = string.Empty;

        public ConsentDialog(ConsentModel consentModel)
        {
            this.consentModel = consentModel;
            Width = 420;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            foreach (ConsentData consent in consentModel.ConsentList)
            {
                CheckBox box = new CheckBox { Content = consent.ConsentName, IsChecked = consent.AcceptStatus == 1, Margin = new Thickness(0, 0, 0, 8) };
                box.Checked += (sender, e) => consent.AcceptStatus = 1;
                box.Unchecked += (sender, e) => consent.AcceptStatus = 0;
                panel.Children.Add(box);
            }
            Button acceptButton = new Button { Content = "OK", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right };
            acceptButton.Click += OnAcceptClick;
            panel.Children.Add(acceptButton);
            Content = panel;
        }

        public string GetStatusText()
        {
            return statusText;
        }

        private void OnAcceptClick(object sender, RoutedEventArgs e)
        {
            if (consentModel.ConsentList.TrueForAll(consent => consent.AcceptStatus == 1))
            {
                statusText = CallerCheck.GetText(1061103881);
            }
            DialogResult = true;
        }
    }
}
