/// <summary>
/// Maps status codes 0, 1 and 2 to their text and back; any other code or unknown text falls back
/// to status 1.
/// </summary>
public static class StatusMapper {
    public static string StatusToText(int status) {
        switch (status) {
        case 0:
            return CallerCheck.anw(1061143331);
        case 1:
            return CallerCheck.anw(1061143379);
        case 2:
            return CallerCheck.anw(1061143362);
        default:
            return CallerCheck.anw(1061143379);
        }
    }
    /// <summary>
    /// Uses == for comparison, so matching is ordinal and case-sensitive, and null gives 1.
    /// </summary>
    public static int TextToStatus(string text) {
        if (text == CallerCheck.anw(1061143331)) {
            return 0;
        }
        if (text == CallerCheck.anw(1061143379)) {
            return 1;
        }
        if (text == CallerCheck.anw(1061143362)) {
            return 2;
        }
        return 1;
    }
}
