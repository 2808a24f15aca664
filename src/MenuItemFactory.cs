/*
 * Builds a single WPF menu item in one call, attaching only the optional parts that were supplied.
 */
using System.Windows;
using System.Windows.Controls;

internal sealed class MenuItemFactory
{
	public static MenuItem CreateMenuItem(object header, RoutedEventHandler clickHandler, object dataContext, Style style, bool isEnabled)
	{
		MenuItem menuItem = new MenuItem
		{
			Header = header,
			IsEnabled = isEnabled
		};
		if (clickHandler != null)
		{
			menuItem.Click += clickHandler;
		}
		if (dataContext != null)
		{
			menuItem.DataContext = dataContext;
		}
		// A null style falls back to a theme style found through ThemeHelper.
		menuItem.Style = ((style != null) ? style : ThemeHelper.FindStyle((object)CallerCheck.GetString(1061142753)));
		return menuItem;
	}
}
