using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;

namespace App.Views
{
    public sealed class WebViewPage3 : Page, System.Windows.Markup.IComponentConnector
    {
        private string startUrl = AppPaths.IsDebugBuild ? CallerCheck.GetText(1061109800) : CallerCheck.GetText(1061109984);
        private IAsyncOperations asyncOperations = ServiceRegistry.GetHostProvider();
        public WebViewPage3()
        {
            InitializeComponent();
            InitializeWebViewAsync();
            StatusText.Text = (StringExtensions.Translate(CallerCheck.GetText(1061140761)));
        }

        private async void InitializeWebViewAsync()
        {
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync((string)null, AppPaths.AppDataRoot, (CoreWebView2EnvironmentOptions)null);
            await WebViewControl.EnsureCoreWebView2Async(environment);
            NavigateToContent();
        }

        private void NavigateToContent()
        {
            WebViewControl.CoreWebView2.Settings.UserAgent = AppPaths.BaseFolderName;
            WebViewControl.CoreWebView2.NewWindowRequested += new
            System.EventHandler<CoreWebView2NewWindowRequestedEventArgs>(OnNewWindowRequested);
            string str = (CallerCheck.GetText(1061145717) + asyncOperations.GetAccessToken());
            byte[] bytes = new System.Text.UTF8Encoding().GetBytes(str);
            MemoryStream memoryStream = new MemoryStream(str.Length);
            memoryStream.Write(bytes, 0, bytes.Length);
            memoryStream.Seek(0L, SeekOrigin.Begin);
            WebViewControl.CoreWebView2.NavigateWithWebResourceRequest(WebViewControl.CoreWebView2.Environment.CreateWebResourceRequest(this.startUrl,
            (CallerCheck.GetText(1061113238)), (Stream)memoryStream, (CallerCheck.GetText(1061113243))));
        }

        private void OnNewWindowRequested(object a, Microsoft.Web.WebView2.Core.CoreWebView2NewWindowRequestedEventArgs e)
        {
            string uri = e.Uri;
            e.Handled = true;
            Uri target;
            if (Uri.TryCreate(uri, UriKind.Absolute, out target)
                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(new ProcessStartInfo(target.AbsoluteUri) { UseShellExecute = true });
            }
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
            System.Uri resourceLocator = new System.Uri(CallerCheck.GetText(1061111708), System.UriKind.Relative);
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
                    this.RootGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 2:
                    this.StatusText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 3:
                    this.WebViewHost = ((System.Windows.Controls.Grid)(target));
                    return;
                case 4:
                    this.WebViewControl = ((Microsoft.Web.WebView2.Wpf.WebView2)(target));
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }

        internal System.Windows.Controls.Grid RootGrid;
        internal System.Windows.Controls.TextBlock StatusText;
        internal System.Windows.Controls.Grid WebViewHost;
        internal Microsoft.Web.WebView2.Wpf.WebView2 WebViewControl;

        private bool _contentLoaded;
    }
}
