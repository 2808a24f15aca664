/*
 * Rebuilds a context menu listing the fit modes, styles it from application resources and opens it
 * under the given button.
 */
using App.Views;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

internal sealed class ContextMenuHelper {

    public static void PopulateFitMenu(ContextMenu menu, Button button, FitMode currentMode, RoutedEventHandler clickHandler) {
        Style menuStyle = (Style)Application.Current.FindResource("ContextMenuStyle");
        menu.Style = menuStyle;
        // Clearing first lets the same menu be reused without items piling up across calls.
        menu.Items.Clear();

        Style itemStyle = (Style)Application.Current.FindResource("MenuItemStyle");

        var titleItem = new MenuItem();
        titleItem.Header = StringExtensions.Translate("fit_mode");
        // The title is a disabled item, so it shows as a heading and can't be clicked.
        titleItem.IsEnabled = false;
        var separator = new Separator();
        menu.Items.Add(titleItem);
        menu.Items.Add(separator);

        // The menu offers exactly these three modes, in this order.
        var modes = new List<FitMode>();
        modes.Add(FitMode.fit_auto);
        modes.Add(FitMode.fit_width);
        modes.Add(FitMode.fit_height);

        foreach (FitMode mode in modes) {
            var item = new MenuItem();
            item.Header = StringExtensions.Translate(mode.ToString());
            // Every mode item shares one click handler, so the handler has to tell the items apart
            // on its own.
            item.Click += clickHandler;
            item.Style = itemStyle;
            // Each item is passed the translated name of the current mode, not of its own mode.
            AppUtilities.ApplyIconForHeader(item, StringExtensions.Translate(currentMode.ToString()));
            menu.Items.Add(item);
        }

        menu.PlacementTarget = button;
        menu.IsOpen = true;
    }
}
