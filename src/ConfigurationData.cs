/// <summary>
/// One entry of a PDF structure group (ReaderState.ChapterEntries), as ModelImporter reads it.
/// </summary>
internal sealed class ConfigurationData
{
	public string Title;

	public int ItemLimit;

	public int PageIndex;

	public int PageSize;

	public int TotalCount;

	public string Subtitle;

	public bool IsVisible;

	public bool IsReadOnly;

	public bool IsPreferred;

	public bool can;

	public bool IsSelected;

	public int RetryCount;

	public string Label;

	public string Code;

	public int Offset;

	public string Message;

	public bool IsActive;

	public string Category;
}
