namespace valtara.Common.Enum.SelectableOption
{
    /// <summary>The entries of the main menu, in menu order (BookStoreViewModel.BuildMenuItems).</summary>
    public enum SearchOptions
    {
        HOME = 0,
        TAGS = 1,
        EBOOK_STORE = 2,
        CART = 3,
        NOTIFICATION = 4,
    }
}
