/// <summary>The pictures of the cloud list's empty state (EmptyGridModel.ImagePath), by resource key.</summary>
internal static class FontType
{
	public const string NoBook = nameof(NoBook);

	public const string Warning = nameof(Warning);
}
