/*
 * Shows a list of names as a modal pick list: LoadItems binds an observable collection to
 * ItemsHost and sizes the window to it, a left click on a row stores that row's name and closes
 * the dialog, and the caller then reads the choice through GetSelectedName.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace App.Views;

public sealed partial class ItemPickerDialog : Window
{
	private ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();

	private string selectedName = string.Empty;

	public ItemPickerDialog()
	{
		InitializeComponent();
	}

	public ItemPickerDialog(string title)
	{
		InitializeComponent();
		base.Title = title;
		TitleBlock.Text = title;
	}

	public string GetSelectedName()
	{
		return selectedName;
	}

	public void SetSelectedName(string name)
	{
		selectedName = name;
	}

	public void LoadItems(string[] names)
	{
		var num = names.Length;
		// Height grows by 60 for each name plus 75, so three names give 255.
		base.Height = 60 * num + 75;
		var array = names;
		foreach (var s in array)
		{
			// Names are appended to the collection, so each call adds to what earlier calls
			// loaded.
			items.Add(new ListItem(s));
		}

		ItemsHost.ItemsSource = items;
		ItemsHost.DataContext = items;
	}

	private void OnItemMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
	{
		var dataContext = ((StackPanel)sender).DataContext;
		if (dataContext is ListItem)
		{
			var listItem = dataContext as ListItem;
			SetSelectedName(listItem.Name);
			// Setting DialogResult closes a window opened with ShowDialog, which then returns
			// true; the close button leaves it unset, so ShowDialog returns false.
			DialogResult = true;
		}
	}

	private void OnClosing(object sender, CancelEventArgs e)
	{
	}

	private void OnCloseClick(object sender, RoutedEventArgs e)
	{
		Close();
	}
}
