/*
 * Draws an on/off switch from a track and a thumb, changing the track brush and shifting the thumb
 * by a 39-unit margin for each state. State is held in isOn, and SetOn is the path that changes
 * it, repaints and raises the toggled handlers. SetOn is reached from clicks on the thumb or track
 * and from changes to the EnableSwitch dependency property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace App.Views
{
    public sealed partial class ToggleSwitch : System.Windows.Controls.UserControl
    {
        private System.EventHandler toggled;
        private bool isOn;
        /// <summary>
        /// Negative margins push the thumb 39 units to the left when off and toward the right when
        /// on.
        /// </summary>
        private System.Windows.Thickness offMargin = new System.Windows.Thickness(-39d, 0d, 0d, 0d);
        private System.Windows.Thickness onMargin = new System.Windows.Thickness(0d, 0d, -39d, 0d);
        private System.Windows.Media.SolidColorBrush offBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)160, (byte)160, (byte)160));
        /// <summary>
        /// Field initializers run before the constructor body, so Application.Current and its
        /// resources must exist when a switch is created.
        /// </summary>
        private System.Windows.Media.SolidColorBrush onBrush = (System.Windows.Media.SolidColorBrush)System.Windows.Application.Current.Resources[(object)CallerCheck.anw(1061143089)];

        /// <summary>
        /// Starts off whatever EnableSwitch holds: the property defaults to false and its callback
        /// only runs on a later change.
        /// </summary>
        public ToggleSwitch()
        {
            InitializeComponent();
            track.Fill = (System.Windows.Media.Brush)offBrush;
            isOn = false;
            thumb.Margin = offMargin;
        }

        public static readonly System.Windows.DependencyProperty EnableSwitchProperty = System.Windows.DependencyProperty.Register(CallerCheck.anw(1061148880), typeof(bool), typeof(ToggleSwitch), new System.Windows.PropertyMetadata((object)false, new System.Windows.PropertyChangedCallback(OnEnableSwitchChanged)));

        public void AddToggled(System.EventHandler handler)
        {
            // Reads the current list, combines it with the handler and swaps it in with
            // CompareExchange. If another thread replaced the list meanwhile, the comparison fails
            // and the loop retries with the newer list.
            System.EventHandler current = toggled;
            System.EventHandler original;
            do
            {
                original = current;
                System.EventHandler combined = (System.EventHandler)System.Delegate.Combine((System.Delegate)original, (System.Delegate)handler);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref toggled, combined, original);
            }
            while ((object)current != (object)original);
        }

        public void RemoveToggled(System.EventHandler handler)
        {
            // Same retry loop as AddToggled, removing the handler instead.
            System.EventHandler current = toggled;
            System.EventHandler original;
            do
            {
                original = current;
                System.EventHandler remaining = (System.EventHandler)System.Delegate.Remove((System.Delegate)original, (System.Delegate)handler);
                current = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref toggled, remaining, original);
            }
            while ((object)current != (object)original);
        }

        public bool EnableSwitch
        {
            get
            {
                return (bool)this.GetValue(EnableSwitchProperty);
            }
            set
            {
                this.SetValue(EnableSwitchProperty, (object)value);
            }
        }

        private static void OnEnableSwitchChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ToggleSwitch toggleSwitch = (ToggleSwitch)sender;
            // Turns the switch on only when the new value's text equals one of two strings; any
            // other value turns it off.
            if (e.NewValue.ToString() == CallerCheck.anw(1061148877) || e.NewValue.ToString() == CallerCheck.anw(1061148914))
            {
                toggleSwitch.SetOn(true);
                return;
            }
            toggleSwitch.SetOn(false);
        }

        public bool IsOn()
        {
            return isOn;
        }

        public void SetOn(bool value)
        {
            isOn = value;
            if (isOn)
            {
                track.Fill = (System.Windows.Media.Brush)onBrush;
                isOn = true;
                thumb.Margin = onMargin;
            }
            else
            {
                track.Fill = (System.Windows.Media.Brush)offBrush;
                isOn = false;
                thumb.Margin = offMargin;
            }
            // Raises toggled on every call, even when the state does not change.
            OnToggled(System.EventArgs.Empty);
        }

        protected void OnToggled(System.EventArgs e)
        {
            toggled?.Invoke((object)this, e);
        }

        private void Thumb_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicks flip isOn through SetOn but do not write EnableSwitch, so the dependency
            // property can differ from the visible state.
            this.SetOn(!this.IsOn());
        }

        private void Track_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.SetOn(!this.IsOn());
        }
    }
}
