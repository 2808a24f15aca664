/// <summary>
/// Keys of the sort choices; each is the name ValueNameMap gives to its MessageKind.
/// </summary>
public static class DisplayStrings
{
    public static string NoticeKey = CallerCheck.GetString(1061146511);

    public static string ErrorKey = CallerCheck.GetString(1061146547);

    public static string InfoKey = CallerCheck.GetString(1061146534);

    public static string WarningKey = CallerCheck.GetString(1061146583);

    public static string PromptKey = CallerCheck.GetString(1061146567);

    public static string CaptionKey = CallerCheck.GetString(1061146611);
}
