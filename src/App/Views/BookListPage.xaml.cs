/*
 * Shows a searchable, paged list of books in a WPF page, with a second list for the books of one
 * series. The constructor makes the view model, binds it as the DataContext and starts an empty
 * search. Search, clear, sort and reload all follow the same path: leave series mode, clear
 * CloudList, set PageNo to 1, then call SearchBooksAsync. Scrolling near the bottom or clicking
 * the trailing placeholder calls LoadMoreAsync for the next page. Series mode swaps which list
 * control is visible and is tracked by the view model's IsSeriesMode flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Views;

/// <summary>
/// Interaction logic for BookListPage.xaml
/// </summary>
public sealed partial class BookListPage
{
    /// <summary>
    /// Set once in InitializeViewModel; every handler below dereferences it without a null check.
    /// </summary>
    private BookListViewModel viewModel;

    
    public BookListPage()
    {
        InitializeComponent();
        // Must follow InitializeComponent, and ApplyLocalizedText must too, because it writes to
        // named controls that exist only after it runs.
        InitializeViewModel();
        ApplyLocalizedText();
    }
    
    private void InitializeViewModel()
    {
        viewModel = new BookListViewModel();
        DataContext = viewModel;
        // The loading flag is raised before the search starts, and the search call is not awaited,
        // so the constructor returns while it runs.
        viewModel.SetLoading(true);
        viewModel.SearchBooksAsync(string.Empty);
    }
    
    public void ReloadBooks()
    {
        // Series mode is left first so the main list is visible again; clearing results and
        // setting PageNo to 1 makes the search start from the first page.
        ResetSeriesMode();
        viewModel.CloudList.Clear();
        viewModel.PageNo = 1;
        viewModel.SearchBooksAsync(searchBox.Text);
    }

    private void ResetButton_Click(object sender, RoutedEventArgs e)
    {
        ResetSeriesMode();
    }
    
    private void ResetSeriesMode()
    {
        // The pattern fails both for a null viewModel and outside series mode, so neither case
        // changes anything.
        if (viewModel is { IsSeriesMode: true })
        {
            bookListControl.Visibility = Visibility.Visible;
            seriesListControl.Visibility = Visibility.Collapsed;
            //VIC 스크롤 상단 이동
            (FindScrollViewer(seriesListControl) as ScrollViewer).ScrollToVerticalOffset(0);
            //시리즈모드 활성화 해제
            viewModel.IsSeriesMode = false;
            //시리즈 리스트 초기화
            viewModel.SubBookList.Clear();
        }
    }
    
    /// <summary>
    /// Depth-first search that returns the element itself if it is a ScrollViewer, otherwise the
    /// first one found in child order, or null if there is none.
    /// </summary>
    public DependencyObject FindScrollViewer(DependencyObject element)
    {
        if (element is ScrollViewer)
            return element;

        var count = VisualTreeHelper.GetChildrenCount(element);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(element, i);
            var found = FindScrollViewer(child);
            if (found != null)
                return found;
        }

        return null;
    }

    private void BookItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var item = ((Grid)sender).DataContext as BookItemViewModel;
        // Entries with neither a series name nor a subs name do not react to clicks.
        if (item.SeriesName == null && item.SubsName == null) return;
        // The trailing placeholder (no books) stands for the next page.
        if (item.BookList == null)
        {
            viewModel.LoadMoreAsync(searchBox.Text);
            return;
        }
        // A single book does not open a series view; two or more are needed.
        if (item.BookList.Length <= 1) return;

        // Hides the main list, shows the series list and fills SubBookList; ResetSeriesMode undoes
        // these steps.
        bookListControl.Visibility = Visibility.Collapsed;
        seriesListControl.Visibility = Visibility.Visible;
        viewModel.IsSeriesMode = true;
        viewModel.SetSubBooks(item.BookList);
    }

    private void BookItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
    }
    
    private async void Search_Click(object sender, RoutedEventArgs e)
    {
        // The text is read before any state is reset.
        var text = searchBox.Text;
        ResetSeriesMode();
        viewModel.CloudList.Clear();
        viewModel.PageNo = 1;
        viewModel.SearchBooksAsync(text);
    }
    
    private async void FavoriteButton_Click(object sender, RoutedEventArgs e)
    {
        var item = ((Button)sender).DataContext as BookItemViewModel;
        viewModel.ReloadSeriesAsync(item);
    }

    private async void ClearAllButton_Click(object sender, RoutedEventArgs e)
    {
        searchBox.Text = string.Empty;
        // Called directly to update the clear button's visibility; the handler ignores its
        // arguments, so nulls are passed.
        SearchBox_TextChanged(null, null);
        viewModel.ClearAndReloadAsync();
    }

    private async void EditBookButton_Click(object sender, RoutedEventArgs e)
    {
        var viewItem = ((Button)sender).DataContext as BookItemViewModel;
        ConfirmDialog2 win = new()
        {
            Owner = Window.GetWindow(this)
        };
        var result = win.ShowDialog();
        // ShowDialog returns a nullable bool, so a closed or cancelled dialog counts as not
        // confirmed.
        if (result == true && win.IsConfirmed)
        {
            viewModel.LoadSubBooksAsync(viewItem);
        }
    }
    
    private async void NewBookButton_Click(object sender, RoutedEventArgs e)
    {
        ConfirmDialog2 win = new(StringExtensions.Translate(BookListTexts.pu_btn_search), StringExtensions.Translate(BookListTexts.pu_btn_explore_book))
        {
            Owner = Window.GetWindow(this)
        };
        var result = win.ShowDialog();
        if (result == true && win.IsConfirmed)
        {
            searchBox.Text = string.Empty;
            SearchBox_TextChanged(null, null);
            viewModel.ReloadCloudAsync();
        }
    }

    private void GoBack_Click(object sender, RoutedEventArgs e)
    {
        if (NavigationService.CanGoBack)
        {
            NavigationService.GoBack();
            return;
        }
        MessageBox.Show("이전으로 이동할수 없습니다");
    }

    //스크롤이 변경될 때
    private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        //현재 위치
        var vertical = e.VerticalOffset;
        //밑으로 더 내릴 수 있는 컨텐츠 영역
        var scrolloff = e.ViewportHeight + e.VerticalOffset;
        //위아래로 짤림현상 방지
        var bottomOff = 70;
    
        //포인터 높이가 변경되지 않았을 때 && 높이가 0일때 => 스크롤 상단 못올라감
        if (!(e.VerticalChange < 0) || !vertical.Equals(0))
        {
            // Example: ViewportHeight 500, VerticalOffset 1000, ExtentHeight 1560 give scrolloff
            // 1500 ≥ 1490, and 1490 > 500, so the next page loads. The second test blocks loading
            // when the content barely exceeds the viewport, and the third blocks it in series
            // mode.
            if (scrolloff >= e.ExtentHeight - bottomOff && e.ExtentHeight - bottomOff > e.ViewportHeight && viewModel.IsSeriesMode == false)
                viewModel.LoadMoreAsync(searchBox.Text);
        }
    }

    private void SearchBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // Enter runs the same path as the search button.
            Search_Click(this, new RoutedEventArgs());
        }
    }

    private void SearchBox_LostFocus(object sender, RoutedEventArgs e)
    {
        // An empty box shows the placeholder hint again when focus leaves.
        if (!searchBox.Text.Any())
        {
            searchHint.Visibility = Visibility.Visible;
            return;
        }

        searchHint.Visibility = Visibility.Hidden;
    }

    private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!searchBox.Text.Any())
        {
            clearSearchButton.Visibility = Visibility.Hidden;
            return;
        }

        clearSearchButton.Visibility = Visibility.Visible;
    }

    private void Page_MouseDown(object sender, MouseButtonEventArgs e)
    {
        Keyboard.ClearFocus();
        // Clicking the page removes keyboard focus and shows the hint only when the box is empty.
        searchHint.Visibility = searchBox.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
    }

    private void SearchBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        searchHint.Visibility = Visibility.Hidden;
    }

    private void ClearSearchButton_Click(object sender, RoutedEventArgs e)
    {
        ResetSeriesMode();
        searchBox.Text = string.Empty;
        viewModel.CloudList.Clear();
        viewModel.PageNo = 1;
        viewModel.SearchBooksAsync(searchBox.Text);
    }

    public void ApplyLocalizedText()
    {
        newBookButton.Content = StringExtensions.Translate(BookListTexts.pu_btn_snpurlnd);
        clearAllButton.Content = StringExtensions.Translate(BookListTexts.pu_btn_clear);
        searchHint.Text = StringExtensions.Translate(BookListTexts.pu_btn_search);
    }
    
    private void SortButton_Click(object sender, RoutedEventArgs e)
    {
        var contextMenu = new ContextMenu();
        contextMenu.Style = (Style)Application.Current.FindResource("ContextMenuStyleNoLogo");
        contextMenu.Items.Clear();

        // Each key becomes one sort menu entry, labelled with its translated text.
        string[] menuItems = [DisplayStrings.CaptionKey, DisplayStrings.NoticeKey, DisplayStrings.ErrorKey, DisplayStrings.WarningKey, DisplayStrings.InfoKey, DisplayStrings.PromptKey];

        foreach (var ts in menuItems)
        {
            var menu = MenuItemFactory.CreateMenuItem(StringExtensions.Translate(ts), SortMenuItem_Click, null, null, true);
            AppUtilities.ApplyIconForHeader(menu, viewModel.SortBookByTitle);
            contextMenu.Items.Add(menu);
        }
        contextMenu.PlacementTarget = sender as Button;
        contextMenu.IsOpen = true;
    }
    
    private void SortMenuItem_Click(object sender, RoutedEventArgs e)
    {
        // The header holds the translated label set in SortButton_Click, so it is translated back
        // to its key before the sort order changes.
        var n = (sender as MenuItem).Header as string;
        viewModel.ChangeSortOrder(StringExtensions.TranslateBack(n));
        ResetScrollAndReload();
    }

    private void ResetScrollAndReload()
    {
        //스크롤 상단 이동
        (FindScrollViewer(bookListControl) as ScrollViewer).ScrollToVerticalOffset(0);
        ReloadBooks();
    }
}
