/// <summary>
/// Holds five independent strings, each read and written through its own Get and Set method pair
/// with no checks. Every value is null until its setter is called, and setting one never affects
/// the others.
/// </summary>
public sealed class TextFieldSet
{
	private string firstText;

	private string secondText;

	private string thirdText;

	private string fourthText;

	private string fifthText;

	public TextFieldSet()
	{
	}

	public string GetFirstText()
	{
		return firstText;
	}

	public void SetFirstText(string value)
	{
		firstText = value;
	}

	public string GetSecondText()
	{
		return secondText;
	}

	public void SetSecondText(string value)
	{
		secondText = value;
	}

	public string GetThirdText()
	{
		return thirdText;
	}

	public void SetThirdText(string value)
	{
		thirdText = value;
	}

	public string GetFourthText()
	{
		return fourthText;
	}

	public void SetFourthText(string value)
	{
		fourthText = value;
	}

	public string GetFifthText()
	{
		return fifthText;
	}

	public void SetFifthText(string value)
	{
		fifthText = value;
	}
}
