/// <summary>
/// Three shared strings, each taken from CallerCheck.anw with a fixed number.
/// </summary>
public static class KnownValues
{
	public static string PrimaryValue = CallerCheck.anw(1061138547);

	public static string SecondaryValue = CallerCheck.anw(1061135465);

	public static string TertiaryValue = CallerCheck.anw(1061134947);
}
