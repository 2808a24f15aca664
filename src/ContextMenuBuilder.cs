/*
 * Fills a context menu with a disabled header item, a separator and one styled, icon-bearing item
 * for each name in a two-entry list, then opens it against the given button. Every entry item
 * shares the single click handler passed in by the caller.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using System;

sealed class ContextMenuBuilder
{
    public static void PopulateContextMenu(ContextMenu contextMenu, Button button, RoutedEventHandler menuItemClickEventHandle)
    {
        MenuItem   menuItem;



        // Get style from Resource
        Style contextmenu_generic_style = (Style)Application.Current.FindResource("75%%%UYWe7ZS2DZO%%%ZNDOW2jVDdcj7{YNkgXi73DSzOM{WaO");
        contextMenu.Style = contextmenu_generic_style;

        // Clearing first lets repeated calls rebuild the menu instead of stacking duplicate items.
        contextMenu.Items.Clear();

        Style contextmenu_generic_menu_item_style = (Style)Application.Current.FindResource("75%%%UYWe7ZS2DZO%%%ZNDOW2jV{NVWgjeaNgZiT?OUWXjj~7O");


        // Header
        menuItem = new MenuItem();
        menuItem.Header = StringExtensions.Translate("129%%%25RkYq");
        // Disabled so the header reads as a title and cannot be clicked.
        menuItem.IsEnabled = false;


        //Separator
        Separator menuSeparator = new Separator();


        //Append
        contextMenu.Items.Add(menuItem);
        contextMenu.Items.Add(menuSeparator);



        // Report and share: the click handlers tell the two entries apart by these headers.
        var icon_name_list = new System.Collections.Generic.List<string>
        {
            CallerCheck.GetString(1061143669),
            CallerCheck.GetString(1061143654),
        };

        foreach (var icon_name in icon_name_list)
        {
            menuItem = new MenuItem();
            menuItem.Header = icon_name;

            var icon = new Image
            {
                Width = 15,
                Height = 15,
                Source = new BitmapImage(new Uri("65%/$resources/%1%.svg" + icon_name + ".svg", UriKind.Relative))
            };
            menuItem.Icon = icon;

            menuItem.Click += menuItemClickEventHandle;
            menuItem.Style = contextmenu_generic_menu_item_style;

            //Append
            contextMenu.Items.Add(menuItem);
        }


        // Show
        contextMenu.PlacementTarget = button;
        // PlacementTarget is set before IsOpen so the menu opens positioned against the button.
        contextMenu.IsOpen = true;
    }
}
