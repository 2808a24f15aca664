using System;
using System.Windows;

namespace App.Views
{
    public sealed class ConsentWindow : Window, IStateActions, System.Windows.Markup.IComponentConnector
    {
        private IConsentView consentViewModel;
        public ConsentWindow(valtara.Business.Consent.Model.ConsentModel consentModel)
        {
            InitializeComponent();
            SetConsentModel(consentModel);
            LoadConsentHtml();
        }

        public void SetConsentModel(valtara.Business.Consent.Model.ConsentModel consentModel)
        {
            consentViewModel = new ConsentViewModel(consentModel, this);
        }

        public void LoadConsentHtml()
        {
            int fontSize = 14;

            string descriptionStr = consentViewModel.ConsentModel.ConsentDescription;
            string valueHtml =
            CallerCheck.GetText(1061104471) +
            CallerCheck.GetText(1061104294) +
            CallerCheck.GetText(1061104247) + fontSize.ToString() + CallerCheck.GetText(1061104010) + System.Windows.SystemFonts.MessageFontFamily.ToString() + CallerCheck.GetText(1061104033)
            + descriptionStr
            + CallerCheck.GetText(1061103902);

            consentBrowser.NavigateToString(valueHtml);
        }

        private void OnViewButtonClick(object sender, RoutedEventArgs e)
        {
            bool? dialogResult = true;

            ConsentDialog consentDialog = new ConsentDialog(consentViewModel.ConsentModel);
            consentDialog.Owner = GetWindow(this);

            if (consentDialog.ShowDialog() == dialogResult && consentDialog.GetStatusText() == CallerCheck.GetText(1061103881))
            {
                this.DialogResult = true;
            }
        }

        private void OnAcceptButtonClick(object sender, RoutedEventArgs e)
        {
            foreach (var consent in consentViewModel.ConsentModel.ConsentList)
            {
                // Onay verildi değeri = 1
                consent.AcceptStatus = 1;
            }

            consentViewModel.ApplyConsent();

            this.DialogResult = true;
        }

        public void Reset()
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Pause()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if ((_contentLoaded))
            {
                return;
            }
            _contentLoaded = (true);
            System.Uri resourceLocator = new System.Uri(CallerCheck.GetText(1061103929), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.consentBrowser = ((System.Windows.Controls.WebBrowser)(target));
                    return;
                case 2:
                    this.viewButton = ((System.Windows.Controls.Button)(target));
                    this.viewButton.Click += new System.Windows.RoutedEventHandler(this.OnViewButtonClick);
                    return;
                case 3:
                    this.acceptButton = ((System.Windows.Controls.Button)(target));
                    this.acceptButton.Click += new System.Windows.RoutedEventHandler(this.OnAcceptButtonClick);
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }

        internal System.Windows.Controls.WebBrowser consentBrowser;
        internal System.Windows.Controls.Button viewButton;
        internal System.Windows.Controls.Button acceptButton;

        private bool _contentLoaded;
    }
}
