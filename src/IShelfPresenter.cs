/// <summary>The bookshelf's view model as its page sees it (BookShelfViewModel).</summary>
internal interface IShelfPresenter
{
}
