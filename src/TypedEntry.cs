/// <summary>
/// State entry with a settable label whose EntryType is always 4.
/// </summary>
internal sealed class TypedEntry : StateBase
{
	private string label;

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}

	public override byte EntryType
	{
		get { return 4; }
	}
}
