// Stands in for WpfToolkit.Controls.VirtualizingItemsControl of the VirtualizingWrapPanel package (not served here):
// an ItemsControl that scrolls its items panel and keeps WPF's item virtualization switched on.
using System.Windows;
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    public class VirtualizingItemsControl : ItemsControl
    {
        public VirtualizingItemsControl()
        {
            VirtualizingPanel.SetIsVirtualizing(this, true);
            VirtualizingPanel.SetVirtualizationMode(this, VirtualizationMode.Recycling);
            VirtualizingPanel.SetCacheLengthUnit(this, VirtualizationCacheLengthUnit.Page);
            VirtualizingPanel.SetCacheLength(this, new VirtualizationCacheLength(1));
            ScrollViewer.SetCanContentScroll(this, true);
        }
    }
}
