/// <summary>
/// Holds six static strings, each produced once by CallerCheck.anw from a fixed number when the
/// type initializes; the fields stay public and writable.
/// </summary>
public static class KeyNames
{
	public static string PrimaryKey = CallerCheck.anw(1061143488);

	public static string SecondaryKey = CallerCheck.anw(1061145149);

	public static string TertiaryKey = CallerCheck.anw(1061143410);

	public static string QuaternaryKey = CallerCheck.anw(1061143399);

	public static string QuinaryKey = CallerCheck.anw(1061143197);

	public static string SenaryKey = CallerCheck.anw(1061143176);
}
