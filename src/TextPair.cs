/// <summary>
/// Holds two independent strings, each read and written through its own getter and setter.
/// </summary>
internal sealed class TextPair
{
	private string firstValue;
	private string secondValue;

	public string GetFirstValue()
	{
		return firstValue;
	}

	public void SetFirstValue(string value)
	{
		firstValue = value;
	}

	public string GetSecondValue()
	{
		return secondValue;
	}

	public void SetSecondValue(string value)
	{
		secondValue = value;
	}
}
