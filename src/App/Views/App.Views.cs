using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    public sealed class NotificationPanel : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        private System.EventHandler confirmedHandler;

        private System.EventHandler dismissedHandler;

        private System.EventHandler hiddenHandler;

        internal System.Windows.Media.TranslateTransform slideTransform;

        internal System.Windows.Controls.Border panelBorder;

        internal System.Windows.Controls.TextBlock messageText;

        internal System.Windows.Controls.Button menuButton;

        internal System.Windows.Controls.Button dismissButton;

        internal System.Windows.Controls.Button confirmButton;

        private bool contentLoaded;

        private IAsyncOperations operations = ServiceRegistry.GetHostProvider();

        public NotificationPanel()
        {
            InitializeComponent();
            messageText.Text = StringExtensions.Translate(CallerCheck.GetString(1061149075));
            dismissButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061149107));
            confirmButton.Content = StringExtensions.Translate(CallerCheck.GetString(1061149097));
        }

        public void AddConfirmed(System.EventHandler handler)
        {
            System.EventHandler current = confirmedHandler;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler combined = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref confirmedHandler, combined, previous);
            } while (current != previous);
        }

        public void RemoveConfirmed(System.EventHandler handler)
        {
            System.EventHandler current = confirmedHandler;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler combined = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref confirmedHandler, combined, previous);
            } while (current != previous);
        }

        public void AddDismissed(System.EventHandler handler)
        {
            System.EventHandler current = dismissedHandler;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler combined = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dismissedHandler, combined, previous);
            } while (current != previous);
        }

        public void RemoveDismissed(System.EventHandler handler)
        {
            System.EventHandler current = dismissedHandler;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler combined = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref dismissedHandler, combined, previous);
            } while (current != previous);
        }

        public void AddHidden(System.EventHandler handler)
        {
            System.EventHandler current = hiddenHandler;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler combined = (System.EventHandler)System.Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref hiddenHandler, combined, previous);
            } while (current != previous);
        }

        public void RemoveHidden(System.EventHandler handler)
        {
            System.EventHandler current = hiddenHandler;
            System.EventHandler previous;
            do
            {
                previous = current;
                System.EventHandler combined = (System.EventHandler)System.Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref hiddenHandler, combined, previous);
            } while (current != previous);
        }

        public void Show()
        {
            Visibility = System.Windows.Visibility.Visible;
            ((System.Windows.Media.Animation.Storyboard)FindResource(CallerCheck.GetString(1061149134))).Begin();
        }

        public void Hide()
        {
            if (Visibility != System.Windows.Visibility.Visible)
            {
                return;
            }

            ((System.Windows.Media.Animation.Storyboard)FindResource(CallerCheck.GetString(1061149177))).Begin();
        }

        private void OnStoryboardCompleted(object sender, System.EventArgs e)
        {
            Visibility = System.Windows.Visibility.Collapsed;
            hiddenHandler?.Invoke(this, EventArgs.Empty);
        }

        private void OnConfirmClick(object sender, System.Windows.RoutedEventArgs e)
        {
            confirmedHandler?.Invoke(this, EventArgs.Empty);
        }

        private void OnDismissClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Hide();
            dismissedHandler?.Invoke(this, EventArgs.Empty);
        }

        private void OnMenuClick(object sender, System.Windows.RoutedEventArgs e)
        {
            string currentOption = StringExtensions.Translate(StatusMapper.StatusToText(operations.GetCurrentUser().MarkAsFinishOption));
            ContextMenu menu = new ContextMenu();
            MenuItem firstItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061143331)), OnFirstOptionClick, null, null, true);
            AppUtilities.ApplyIconForHeader(firstItem, currentOption);
            MenuItem secondItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061143379)), OnSecondOptionClick, null, null, true);
            AppUtilities.ApplyIconForHeader(secondItem, currentOption);
            MenuItem thirdItem = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(CallerCheck.GetString(1061143362)), OnThirdOptionClick, null, null, true);
            AppUtilities.ApplyIconForHeader(thirdItem, currentOption);
            menu.Items.Add(firstItem);
            menu.Items.Add(secondItem);
            menu.Items.Add(thirdItem);
            menu.PlacementTarget = menuButton;
            menu.IsOpen = true;
        }

        private void ApplyFinishOption(int option)
        {
            if (option == 2)
            {
                ConfirmDialog2 dialog = new ConfirmDialog2(StringExtensions.Translate(CallerCheck.GetString(1061148945)), StringExtensions.Translate(CallerCheck.GetString(1061148986)));
                dialog.SetButtonTexts(StringExtensions.Translate(CallerCheck.GetString(1061148993)), StringExtensions.Translate(CallerCheck.GetString(1061137526)));
                System.Windows.Window owner = System.Windows.Window.GetWindow(this);

                if (owner != null)
                {
                    dialog.Owner = owner;
                }

                dialog.ShowDialog();

                if (!dialog.IsConfirmed)
                {
                    return;
                }

                operations.SetMarkAsFinishOptionAsync(2);
                Hide();
            }
            else if (option == 0)
            {
                operations.SetMarkAsFinishOptionAsync(0);
                Hide();
            }
            else
            {
                operations.SetMarkAsFinishOptionAsync(1);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }

            contentLoaded = true;
            Uri resourceLocator = new Uri(CallerCheck.GetString(1061149036), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    slideTransform = (System.Windows.Media.TranslateTransform)target;
                    return;
                case 2:
                    ((System.Windows.Media.Animation.Storyboard)target).Completed += OnStoryboardCompleted;
                    break;
                case 3:
                    panelBorder = (System.Windows.Controls.Border)target;
                    break;
                case 4:
                    messageText = (System.Windows.Controls.TextBlock)target;
                    break;
                case 5:
                    menuButton = (System.Windows.Controls.Button)target;
                    menuButton.Click += OnMenuClick;
                    break;
                case 6:
                    dismissButton = (System.Windows.Controls.Button)target;
                    dismissButton.Click += OnDismissClick;
                    break;
                case 7:
                    confirmButton = (System.Windows.Controls.Button)target;
                    confirmButton.Click += OnConfirmClick;
                    break;
                default:
                    contentLoaded = true;
                    break;
            }
        }

        private void OnFirstOptionClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ApplyFinishOption(0);
        }

        private void OnSecondOptionClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ApplyFinishOption(1);
        }

        private void OnThirdOptionClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ApplyFinishOption(2);
        }
    }

    internal sealed class UserProfileModel : System.ComponentModel.INotifyPropertyChanged
    {
        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        private string imagePath = string.Empty;

        private string userName = string.Empty;

        private string displayName = string.Empty;

        private string titleUsername = CallerCheck.GetString(1061139991);

        private string titleDisplayName = CallerCheck.GetString(1061136277);

        private string titleDescription = CallerCheck.GetString(1061138606);

        public UserProfileModel(string imagePath, string userName, string displayName)
        {
            ImagePath = imagePath;
            UserName = userName;
            DisplayName = displayName;
        }

        public string ImagePath
        {
            get => imagePath;
            set
            {
                imagePath = value;
                OnPropertyChanged(CallerCheck.GetString(1061115299));
            }
        }

        public string UserName
        {
            get => userName;
            set
            {
                userName = value;
                OnPropertyChanged(CallerCheck.GetString(1061115347));
            }
        }

        public string DisplayName
        {
            get => displayName;
            set
            {
                displayName = value;
                OnPropertyChanged(CallerCheck.GetString(1061098540));
            }
        }

        public string TitleUsername
        {
            get => StringExtensions.Translate(titleUsername) + CallerCheck.GetString(1061111871);
            set
            {
                titleUsername = value;
                OnPropertyChanged(CallerCheck.GetString(1061115332));
            }
        }

        public string TitleDisplayName
        {
            get => StringExtensions.Translate(titleDisplayName) + CallerCheck.GetString(1061111871);
            set
            {
                titleDisplayName = value;
                OnPropertyChanged(CallerCheck.GetString(1061115376));
            }
        }

        public string TitleDescription
        {
            get => StringExtensions.Translate(titleDescription);
            set
            {
                titleDescription = value;
                OnPropertyChanged(CallerCheck.GetString(1061115369));
            }
        }

        public bool IsUploadProfileEnable => true;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                System.ComponentModel.PropertyChangedEventHandler current = propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    System.ComponentModel.PropertyChangedEventHandler combined =
                        (PropertyChangedEventHandler)System.Delegate.Combine(previous, value);

                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, previous);
                } while (current != previous);
            }
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler current = propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    System.ComponentModel.PropertyChangedEventHandler combined =
                        (PropertyChangedEventHandler)System.Delegate.Remove(previous, value);

                    current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, previous);
                } while (current != previous);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
