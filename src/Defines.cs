/// <summary>
/// Resource keys of texts the models show.
/// </summary>
internal static class Defines
{
    public static class LocString
    {
        public const string BookFinishedBadgeText = "BookFinishedBadgeText";
    }
}
