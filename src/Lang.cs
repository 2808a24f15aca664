/// <summary>
/// Resource keys of the cloud list's messages (BookListViewModel), looked up with
/// StringExtensions.GetResource; each key is its own name.
/// </summary>
internal static class Lang
{
	public const string No_book_title = nameof(No_book_title);

	public const string Search_no_book_found = nameof(Search_no_book_found);

	public const string No_result_title = nameof(No_result_title);

	public const string No_result_message = nameof(No_result_message);

	public const string No_connection = nameof(No_connection);

	public const string Error_title = nameof(Error_title);

	public const string All_0_count_1 = nameof(All_0_count_1);

	public const string All_0_results_1 = nameof(All_0_results_1);

	public const string Search_8__ = nameof(Search_8__);
}
