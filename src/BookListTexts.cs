/// <summary>
/// Resource keys of the cloud list's toolbar buttons and search hint (BookListPage), looked up with
/// StringExtensions.Translate; each key is its own name.
/// </summary>
internal static class BookListTexts
{
	public const string pu_btn_search = nameof(pu_btn_search);

	public const string pu_btn_explore_book = nameof(pu_btn_explore_book);

	public const string pu_btn_snpurlnd = nameof(pu_btn_snpurlnd);

	public const string pu_btn_clear = nameof(pu_btn_clear);
}
