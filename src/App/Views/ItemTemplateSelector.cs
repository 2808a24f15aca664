/*
 * Picks a DataTemplate for each item by its runtime type and looks the template up by key through
 * the container's resources. Connection items also branch on connected state and image name, and
 * unmatched types get the fallback key.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Views;

/// <summary>
/// 항목 종류별 템플릿 선택용 클래스
/// </summary>
sealed class ItemTemplateSelector: DataTemplateSelector {
    public override DataTemplate SelectTemplate(object item, DependencyObject container) {
        FrameworkElement element = container as FrameworkElement;

        if(item is UserProfileModel) {
            return element.FindResource("UserProfileTemplate") as DataTemplate;
        }

        if(item is ConnectionItem) {
            ConnectionItem connection = item as ConnectionItem;

            // ImageName is compared to string.Empty by equality, so a null ImageName skips both
            // text branches and gets the image template.
            if(connection.IsConnected && connection.ImageName == string.Empty) {
                return element.FindResource("ConnectedItemTemplate") as DataTemplate;
            }

            if(connection.ImageName == string.Empty) {
                // A disconnected connection without an image shares the same fallback key that is
                // used at the end of the method.
                return element.FindResource("SSQHECBDAQsvJgt2XA==") as DataTemplate;
            }

            return element.FindResource("ConnectionImageTemplate") as DataTemplate;
        }

        if(item is NamedOption) {
            return element.FindResource("LoadingItemTemplate") as DataTemplate;
        }

        if(item is SwitchItemViewModel) {
            return element.FindResource("SwitchItemTemplate") as DataTemplate;
        }

        if(item is SectionViewModel) {
            return element.FindResource("SectionTemplate") as DataTemplate;
        }

        return element.FindResource("SSQHECBDAQsvJgt2XA==") as DataTemplate;
    }
}
