// Stand-in for the WPF.FlipView package (not served here): a Selector that shows only its selected
// item, steps through its items, scrolls the selected item's ScrollViewer and reports each move to
// its Callback. It has no transition animation.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WPF.FlipView
{
    public class FlipView : Selector
    {
        public FlipviewPageChangeCallback Callback;

        public bool isEnableTransition;

        public bool skipAnimation;

        private readonly Button previousButton = new Button { Content = "<", HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

        private readonly Button nextButton = new Button { Content = ">", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };

        public FlipView()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(Grid), "PART_Root");
            root.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            Template = new ControlTemplate(typeof(FlipView)) { VisualTree = root };
            previousButton.Click += (s, e) => MovePreviousPage();
            nextButton.Click += (s, e) => MoveNextPage();
        }

        public void MoveNextPage()
        {
            if (SelectedIndex >= Items.Count - 1)
            {
                Callback?.onClickPreviousFinalPage();
                return;
            }
            SelectedIndex++;
            Callback?.onMoveNextPage(SelectedIndex);
        }

        public void MovePreviousPage()
        {
            if (SelectedIndex <= 0)
            {
                Callback?.onClickNextFirstPage();
                return;
            }
            SelectedIndex--;
            Callback?.onMovePreviousPage(SelectedIndex);
        }

        public void ScrollToHorizontal(bool Left)
        {
            ScrollViewer viewer = FindScrollViewer(ItemContainerGenerator.ContainerFromIndex(SelectedIndex));
            if (Left)
            {
                viewer?.PageRight();
            }
            else
            {
                viewer?.PageLeft();
            }
        }

        public void ScrollToVertical(bool Up)
        {
            ScrollViewer viewer = FindScrollViewer(ItemContainerGenerator.ContainerFromIndex(SelectedIndex));
            if (Up)
            {
                viewer?.PageUp();
            }
            else
            {
                viewer?.PageDown();
            }
        }

        public void setShowNavigationButton(bool show)
        {
            previousButton.Visibility = nextButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((UIElement)element).Visibility = ItemContainerGenerator.IndexFromContainer(element) == SelectedIndex ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            for (int i = 0; i < Items.Count; i++)
            {
                if (ItemContainerGenerator.ContainerFromIndex(i) is UIElement container)
                {
                    container.Visibility = i == SelectedIndex ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            skipAnimation = false;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Root") is Grid root)
            {
                root.Children.Add(previousButton);
                root.Children.Add(nextButton);
            }
        }

        private static ScrollViewer FindScrollViewer(DependencyObject node)
        {
            if (node == null || node is ScrollViewer)
            {
                return (ScrollViewer)node;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(node); i++)
            {
                ScrollViewer viewer = FindScrollViewer(VisualTreeHelper.GetChild(node, i));
                if (viewer != null)
                {
                    return viewer;
                }
            }
            return null;
        }
    }
}
