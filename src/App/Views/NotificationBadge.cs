using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    public sealed class NotificationBadge : UserControl, System.Windows.Markup.IComponentConnector
    {
        private readonly TaskScheduler2 taskScheduler = TaskScheduler2.GetInstance();
        public NotificationBadge()
        {
            InitializeComponent();
            titleText.Text = (StringExtensions.Translate(CallerCheck.GetText(1061097993)));
            openButton.ToolTip = StringExtensions.Translate(CallerCheck.GetText(1061098024));
        }

        private void OnLoaded(object a, RoutedEventArgs e)
        {
            taskScheduler.RemoveChanged(OnSchedulerChanged);
            taskScheduler.AddChanged(OnSchedulerChanged);
            UpdateBadge();
        }

        private void OnUnloaded(object a, RoutedEventArgs e)
        {
            taskScheduler.RemoveChanged(OnSchedulerChanged);
        }

        private void OnSchedulerChanged(object sender, EventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                UpdateBadge();
                return;
            }

            _ = this.Dispatcher.BeginInvoke(new Action(UpdateBadge));
        }

        private void UpdateBadge()
        {
            var count = taskScheduler.GetTaskCount();
            var isPaused = taskScheduler.IsPaused();

            this.Visibility = count > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            countText.Text = count > 99 ? CallerCheck.GetText(1061098062) : count.ToString();
            countText.Visibility = isPaused ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            messagePanel.Visibility = isPaused ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            badgeBorder.Visibility = isPaused ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        private void OnOpenButtonClick(object sender, RoutedEventArgs e)
        {
            var mainWindow = (MainWindow2)System.Windows.Application.Current.MainWindow;
            mainWindow.contentFrame.NavigationService.Navigate(new DownloadQueuePage());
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
            System.Uri resourceLocator = new System.Uri(CallerCheck.GetText(1061098100), System.UriKind.Relative);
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
                    ((NotificationBadge)(target)).Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
                    ((NotificationBadge)(target)).Unloaded += new System.Windows.RoutedEventHandler(this.OnUnloaded);
                    return;
                case 2:
                    this.badgeBorder = ((System.Windows.Controls.Border)(target));
                    return;
                case 3:
                    this.titleText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 4:
                    this.openButton = ((System.Windows.Controls.Button)(target));
                    this.openButton.Click += new System.Windows.RoutedEventHandler(this.OnOpenButtonClick);
                    return;
                case 5:
                    this.countText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 6:
                    this.messagePanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }

        internal System.Windows.Controls.Border badgeBorder;
        internal System.Windows.Controls.TextBlock titleText;
        internal System.Windows.Controls.Button openButton;
        internal System.Windows.Controls.TextBlock countText;
        internal System.Windows.Controls.StackPanel messagePanel;

        private bool _contentLoaded;
    }
}
