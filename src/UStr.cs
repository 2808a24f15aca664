/// <summary>Resource keys shared by several screens, looked up with StringExtensions.GetResource.</summary>
internal static class UStr
{
	public static string office()
	{
		return nameof(office);
	}
}
