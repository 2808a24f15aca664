/*
 * Merges WPF resource dictionaries from the theme assembly into the running application's
 * resources, addressing them by component URIs. The single-file methods append one colour
 * dictionary without clearing anything, while MergeAllDictionaries rebuilds the whole set.
 */
using System;
using System.Windows;

public sealed class ResourceDictionaryLoader
{
	public ResourceDictionaryLoader()
	{
	}

	public static void MergeDefaultDictionary()
	{
		// WPF looks up merged dictionaries from last to first, so keys in this appended dictionary
		// override same-named keys added earlier.
		AddDictionary("/alrinia-win-Theme-Light;component/Resources/Themes/Colors.Light.xaml");
	}

	public static void MergeCommonDictionary()
	{
		AddDictionary("/alrinia-win-Theme-Light;component/Resources/Themes/Colors.Dark.xaml");
	}

	public static void MergeAllDictionaries()
	{
		// Clearing first stops repeated calls from stacking duplicates. Order matters because
		// later dictionaries win on equal keys, so the colours are added before the dictionaries
		// that follow.
		Application.Current.Resources.MergedDictionaries.Clear();
		AddDictionary("/alrinia-win-Theme-Light;component/Resources/Themes/Colors.Dark.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Themes/Generic.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Themes/WaterMarkTextBox.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Themes/SolarBlurButton.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Themes/CBF_FolderBrowserDialog.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Themes/TextBox.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Themes/TreeViewStyle.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Themes/MonthCalendar.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Themes/ComboBox.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Themes/DatePicker.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Themes/Button.xaml");
		AddDictionary("/alrinia-win-Theme-Light;component/Resources/Styles/PinnedToolbarItems.xaml");
	}

	private static void AddDictionary(string path)
	{
		// Application.Current must not be null, so these methods need a running WPF Application.
		Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
		{
			Source = new Uri(path, UriKind.RelativeOrAbsolute)
		});
	}
}
