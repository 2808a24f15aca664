/// <summary>
/// Holds two endpoint strings from CallerCheck.anw, set once when the class is first used but left
/// writable.
/// </summary>
public static class ServiceEndpoints
{
    #region Fields

    public static string PrimaryEndpoint = CallerCheck.anw(1061143488);
    public static string SecondaryEndpoint = CallerCheck.anw(1061143541);

    #endregion Fields
}
