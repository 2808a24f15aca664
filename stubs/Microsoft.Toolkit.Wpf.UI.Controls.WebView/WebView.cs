// Stand-in for the Microsoft.Toolkit.Wpf.UI.Controls.WebView package (not served here): the WebView
// control hands on to WebView2, which gives it Source and NavigationStarting.
using Microsoft.Web.WebView2.Wpf;

namespace Microsoft.Toolkit.Wpf.UI.Controls
{
    public class WebView : WebView2
    {
    }
}
