/*
 * Lets the user zoom the border's child with the mouse wheel, pan it by left-dragging and restore
 * it with a right click. Assigning a new child runs SetContent, which gives the child a
 * TransformGroup of a scale and a translation and hooks the mouse handlers that later change them.
 * The drag state in start and origin is written on button down and read on each move while the
 * child holds mouse capture.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;


namespace App.Views
{
    public sealed class ZoomPanBorder : System.Windows.Controls.Border
    {
        private System.Windows.UIElement child;
        private System.Windows.Point origin;
        private System.Windows.Point start;


        public override System.Windows.UIElement Child
        {
            get
            {
                return base.Child;
            }
            // Only a non-null element that differs from the current child is prepared before the
            // base property takes it.
            set
            {
                if ((object)value != null && (object)value != (object)Child)
                {
                    SetContent(value);
                }
                base.Child = value;
            }
        }

        public void SetContent(System.Windows.UIElement element)
        {
            child = element;
            if (child != null)
            {
                var group = new TransformGroup();
                var scale = new ScaleTransform();
                group.Children.Add(scale);
                var translate = new TranslateTransform();
                group.Children.Add(translate);
                child.RenderTransform = group;
                // Scaling from the top-left corner keeps the wheel handler's translate arithmetic
                // valid.
                child.RenderTransformOrigin = new Point(0, 0);
                MouseWheel += new MouseWheelEventHandler(Border_MouseWheel);
                MouseLeftButtonDown += new MouseButtonEventHandler(Border_MouseLeftButtonDown);
                MouseLeftButtonUp += new MouseButtonEventHandler(Border_MouseLeftButtonUp);
                MouseMove += new MouseEventHandler(Border_MouseMove);
                PreviewMouseRightButtonDown += new MouseButtonEventHandler(Border_PreviewMouseRightButtonDown);
            }
        }

        private TranslateTransform GetTranslateTransform(UIElement element)
        {
            // Both lookups cast RenderTransform to TransformGroup, so they only work on an element
            // prepared by SetContent.
            return (TranslateTransform)((TransformGroup)element.RenderTransform).Children.First(transform => transform is TranslateTransform);
        }

        private ScaleTransform GetScaleTransform(UIElement element)
        {
            return (ScaleTransform)((TransformGroup)element.RenderTransform).Children.First(transform => transform is ScaleTransform);
        }

        public void ResetZoom()
        {
            if (child != null)
            {
                ScaleTransform scale = GetScaleTransform(child);
                scale.ScaleX = 1.0;
                scale.ScaleY = 1.0;
                TranslateTransform translate = GetTranslateTransform(child);
                translate.X = 0.0;
                translate.Y = 0.0;
            }
        }

        private void Border_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (child != null)
            {
                ScaleTransform scale = GetScaleTransform(child);
                TranslateTransform translate = GetTranslateTransform(child);
                // Each wheel event steps the scale by 0.2, and shrinking stops once either axis is
                // below 0.4, so from 1.0 the smallest reachable scale is about 0.2 (0.8, 0.6, 0.4,
                // 0.2).
                double zoom = e.Delta > 0 ? 0.2 : -0.2;
                if (e.Delta <= 0 && (scale.ScaleX < 0.4 || scale.ScaleY < 0.4))
                    return;
                double absoluteX;
                double absoluteY;
                // Keeps the point under the cursor fixed: its position is relative * scale +
                // translate before the change, and the new translate is solved from it. Example:
                // relative.X 100, scale 1, translate 0 gives 100; at scale 1.2 translate becomes
                // -20, and 100 * 1.2 - 20 is still 100.
                Point relative = e.GetPosition((IInputElement)child);
                absoluteX = relative.X * scale.ScaleX + translate.X;
                absoluteY = relative.Y * scale.ScaleY + translate.Y;
                scale.ScaleX += zoom;
                scale.ScaleY += zoom;
                translate.X = absoluteX - relative.X * scale.ScaleX;
                translate.Y = absoluteY - relative.Y * scale.ScaleY;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (child != null)
            {
                TranslateTransform translate = GetTranslateTransform(child);
                // start uses the border's coordinates, which the child's transforms do not move,
                // and origin records the translation at press time. Capture keeps move events
                // arriving when the pointer leaves the child.
                start = e.GetPosition((IInputElement)this);
                origin = new Point(translate.X, translate.Y);
                Cursor = Cursors.Hand;
                child.CaptureMouse();
            }
        }

        private void Border_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (child != null)
            {
                child.ReleaseMouseCapture();
                Cursor = Cursors.Arrow;
            }
        }

        private void Border_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // As a preview event, any right click in the border resets the view before the child
            // handles it.
            ResetZoom();
        }

        private void Border_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (child != null && child.IsMouseCaptured)
            {
                TranslateTransform translate = GetTranslateTransform(child);
                // Example: start (50,50), pointer (70,40) and origin (0,0) give offset (-20,10)
                // and translation (20,-10).
                Vector offset = start - e.GetPosition((IInputElement)this);
                translate.X = origin.X - offset.X;
                translate.Y = origin.Y - offset.Y;
            }
        }

    }
}
