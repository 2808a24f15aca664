/// <summary>
/// Holds a shared endpoint string and a revision number that starts at 1.
/// </summary>
internal sealed class Defaults
{
    public Defaults()
    {
    }

    public static string Endpoint = CallerCheck.GetString(1061145199);

    public static int Revision = 1;
}
