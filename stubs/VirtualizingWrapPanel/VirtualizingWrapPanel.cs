// Stands in for WpfToolkit.Controls.VirtualizingWrapPanel of the VirtualizingWrapPanel package (not served here):
// lays the items out left to right in rows that wrap, on WPF's own WrapPanel (it realizes every item).
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    public class VirtualizingWrapPanel : WrapPanel
    {
        public VirtualizingWrapPanel()
        {
            Orientation = Orientation.Horizontal;
        }
    }
}
