/*
 * Chooses a template for BookItemViewModel items: one key when SeriesName equals a fixed string
 * and another key otherwise. Any other item gets null.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Views;

/// <summary>
/// ListView 템플릿 선택용 클래스
/// </summary>
public sealed class SeriesTemplateSelector: DataTemplateSelector {
    public override DataTemplate SelectTemplate(object item, DependencyObject container) {
        FrameworkElement element = container as FrameworkElement;
        BookItemViewModel model = item as BookItemViewModel;

        // Returning null here leaves the item without a selected template.
        if(model == null) {
            return null;
        }

        if(model.SeriesName == "SSkACC5L") {
            return element.FindResource("SSQHECBNAQsvJgt2XA==") as DataTemplate;
        }

        return element.FindResource("SSQHECBDAQsvJgt2XA==") as DataTemplate;
    }
}
