internal sealed class ReaderState
{
	public int IntValue01;

	public int IntValue02;

	public int IntValue03;

	public int IntValue04;

	public int IntValue05;

	public int IntValue06;

	public int IntValue07;

	public int IntValue08;

	public int IntValue09;

	public int IntValue10;

	public int IntValue11;

	public string TextValue;

	public System.Collections.Generic.List<ConfigurationData> ChapterEntries = new System.Collections.Generic.List<ConfigurationData>();
}
