/*
 * Provides a templated control that shows a header, a list of items from a NamedItemList and two
 * buttons, and forwards what the user does to an IPageListView handler. OnApplyTemplate looks up
 * the template parts, wires their events and binds the list to the current source. A selection,
 * the close button and the bottom button each pass the source's Label to the handler, while
 * buttons inside editable rows rename or delete a BookItem directly. The source and handler can be
 * set at any time, and a source set before the template is applied gets bound there.
 */
using System.Windows;
using System.Windows.Controls;

// The default style of ListChoiceControl is in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace App.Views;

[TemplatePart(Name = "HeaderTextBlock", Type = typeof(TextBlock))]
[TemplatePart(Name = "ListBox", Type = typeof(ListBox))]
[TemplatePart(Name = "CloseButton", Type = typeof(Button))]
[TemplatePart(Name = "BottomButton", Type = typeof(Button))]
public sealed class ListChoiceControl : ContentControl
{
	private TextBlock headerTextBlock;

	private ListBox listBox;

	private Button closeButton;

	private Button bottomButton;

	public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register(CallerCheck.anw(1061122042), typeof(string),
		typeof(ListChoiceControl), new UIPropertyMetadata(string.Empty));

	public static readonly DependencyProperty BottomButtonTextProperty = DependencyProperty.Register(CallerCheck.anw(1061122025), typeof(string),
		typeof(ListChoiceControl), new UIPropertyMetadata(string.Empty));

	/// <summary>
	/// Defaults to Collapsed, while the two text properties default to an empty string.
	/// </summary>
	public static readonly DependencyProperty BottomButtonVisibilityProperty = DependencyProperty.Register(CallerCheck.anw(1061121794), typeof(Visibility),
		typeof(ListChoiceControl), new UIPropertyMetadata(Visibility.Collapsed));

	private IPageListView choiceHandler;

	private NamedItemList choiceSource = new NamedItemList(string.Empty);

	static ListChoiceControl()
	{
		// Makes the control take its default style by its own type, from the theme dictionary
		// named in the ThemeInfo attribute above.
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ListChoiceControl),
			new FrameworkPropertyMetadata(typeof(ListChoiceControl)));
	}

	public ListChoiceControl()
	{
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		// Parts are fetched with as, but the close button, bottom button and list box are then
		// used without a null check, so a template lacking any of them makes this method throw.
		headerTextBlock = GetTemplateChild(CallerCheck.anw(1061121829)) as TextBlock;
		listBox = GetTemplateChild(CallerCheck.anw(1061121887)) as ListBox;
		closeButton = GetTemplateChild(CallerCheck.anw(1061121857)) as Button;
		bottomButton = GetTemplateChild(CallerCheck.anw(1061121919)) as Button;
		closeButton.Click += OnCloseClick;
		bottomButton.Click += OnBottomButtonClick;
		listBox.SelectionChanged += OnSelectionChanged;
		// Buttons inside item templates raise a bubbling Click event; a handler on the list box
		// receives it for every row.
		listBox.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnItemButtonClick));
		listBox.ItemsSource = choiceSource.Items;
	}

	/// <summary>
	/// A button of an editable row that carries the text typed in the row renames the item to it;
	/// the row's other button deletes the item.
	/// </summary>
	private void OnItemButtonClick(object sender, RoutedEventArgs e)
	{
		// OriginalSource is the clicked button, because sender is the list box.
		Button button = e.OriginalSource as Button;
		if (button?.DataContext is BookItem item && item.Editable)
		{
			if (button.CommandParameter is string title)
			{
				item.Rename(item.Title, title);
			}
			else
			{
				item.Delete(item.Title);
			}
		}
	}

	private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (GetChoiceHandler() != null)
		{
			// Clearing the selection below raises SelectionChanged again, so the handler is also
			// called once with nothing selected, and no item stays selected after a click.
			GetChoiceHandler().BindList(sender as ListBox, choiceSource.Label);
		}

		(sender as ListBox).UnselectAll();
	}

	public void OnCloseClick(object sender, RoutedEventArgs e)
	{
		if (GetChoiceHandler() != null)
		{
			GetChoiceHandler().ShowMessage(choiceSource.Label);
		}
	}

	public void OnBottomButtonClick(object sender, RoutedEventArgs e)
	{
		if (GetChoiceHandler() != null)
		{
			GetChoiceHandler().ShowError(choiceSource.Label);
		}
	}

	public string HeaderText
	{
		get => (string)GetValue(HeaderTextProperty);
		set => SetValue(HeaderTextProperty, value);
	}

	public string BottomButtonText
	{
		get => (string)GetValue(BottomButtonTextProperty);
		set => SetValue(BottomButtonTextProperty, value);
	}

	public Visibility BottomButtonVisibility
	{
		get => (Visibility)GetValue(BottomButtonVisibilityProperty);
		set => SetValue(BottomButtonVisibilityProperty, value);
	}

	public NamedItemList GetChoiceSource()
	{
		return choiceSource;
	}

	public void SetChoiceSource(NamedItemList source)
	{
		// Before the template is applied, listBox is null, and OnApplyTemplate binds the stored
		// source instead.
		choiceSource = source;
		if (listBox != null)
		{
			listBox.ItemsSource = choiceSource.Items;
		}
	}

	public void RefreshItems()
	{
		// Reassigns ItemsSource from the current source; before the template is applied, it does
		// nothing.
		if (listBox != null)
		{
			listBox.ItemsSource = choiceSource.Items;
		}
	}

	public IPageListView GetChoiceHandler()
	{
		return choiceHandler;
	}

	public void SetChoiceHandler(IPageListView handler)
	{
		choiceHandler = handler;
	}
}
