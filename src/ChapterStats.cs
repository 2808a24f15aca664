/// <summary>
/// Works out whether a book still needs locally computed per-chapter text lengths, computes them
/// from chapter HTML and stores them on the book. BuildChapterStatsJson asks a caller-supplied
/// loader for each chapter's HTML by index, measures it with CountTextLength and serializes the
/// lengths. SaveChapterStats writes that JSON onto the book, saves the book and triggers sync. The
/// regexes are compiled once and shared by every call.
/// </summary>
internal static class ChapterStats {
    /// <summary>
    /// Singleline lets the dot match newlines, so a pattern can span lines of markup; the comment,
    /// tag and whitespace patterns are case-sensitive.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex bodyRegex = new System.Text.RegularExpressions.Regex(CallerCheck.anw(1061121559), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);
    private static readonly System.Text.RegularExpressions.Regex blockRegex = new System.Text.RegularExpressions.Regex(CallerCheck.anw(1061121599), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);
    private static readonly System.Text.RegularExpressions.Regex commentRegex = new System.Text.RegularExpressions.Regex(CallerCheck.anw(1061121624), System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);
    private static readonly System.Text.RegularExpressions.Regex paragraphRegex = new System.Text.RegularExpressions.Regex(CallerCheck.anw(1061121655), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);
    private static readonly System.Text.RegularExpressions.Regex tagRegex = new System.Text.RegularExpressions.Regex(CallerCheck.anw(1061121448), System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);
    private static readonly System.Text.RegularExpressions.Regex whitespaceRegex = new System.Text.RegularExpressions.Regex(CallerCheck.anw(1061121498), System.Text.RegularExpressions.RegexOptions.Compiled);
    /// <summary>
    /// Returns true only for a non-sample book without usable server stats whose local stats are
    /// missing, empty or hold a different count than chapterCount; a null book or a count of zero
    /// or less gives false.
    /// </summary>
    public static bool NeedsChapterStats(valtara.Business.MyBook.Model.Book book, int chapterCount) {
        if (book == null || chapterCount <= 0) {
            return false;
        }
        if (book.IsSample) {
            return false;
        }
        if (book.HasUsableServerChapterStats) {
            return false;
        }
        System.Collections.Generic.List<valtara.Business.MyBook.Model.ChapterStatItem> localStats = book.LocalChapterStats;
        if (localStats == null || localStats.Count == 0) {
            return true;
        }
        // For example, 12 chapters with 10 local items gives true, while 12 items gives false.
        return !(localStats.Count == chapterCount);
    }
    public static double CountTextLength(string html) {
        if (string.IsNullOrEmpty(html)) {
            return 0d;
        }
        try {
            string text, content;
            double length;
            System.Text.RegularExpressions.Match bodyMatch = bodyRegex.Match(html);
            // Without a body match the whole input is measured.
            content = bodyMatch.Success ? bodyMatch.Groups[CallerCheck.anw(1061121472)].Value : html;
            content = blockRegex.Replace(content, CallerCheck.anw(1061128087));
            content = commentRegex.Replace(content, CallerCheck.anw(1061128087));
            length = 0d;
            // Only text inside paragraph matches is counted; anything outside them adds nothing.
            foreach (System.Text.RegularExpressions.Match paragraph in paragraphRegex.Matches(content)) {
                text = paragraph.Groups[CallerCheck.anw(1061136672)].Value;
                text = tagRegex.Replace(text, string.Empty);
                text = System.Net.WebUtility.HtmlDecode(text);
                // The length counts UTF-16 chars after whitespace is collapsed and the ends are
                // trimmed.
                text = whitespaceRegex.Replace(text, CallerCheck.anw(1061128087)).Trim();
                length += text.Length;
            }
            return length;
        } catch (System.Exception) {
            return 0d;
        }
    }
    /// <summary>
    /// A loader failure counts that chapter as 0 but keeps its slot, so the list stays aligned with
    /// chapter indices.
    /// </summary>
    public static string BuildChapterStatsJson(int chapterCount, System.Func<int, string> getChapterHtml) {
        if (chapterCount <= 0 || getChapterHtml == null) {
            return string.Empty;
        }
        System.Collections.Generic.List<double> lengths = new System.Collections.Generic.List<double>(chapterCount);
        double total = 0d;
        for (int index = 0; index < chapterCount; index++) {
            double length = 0d;
            try {
                length = CountTextLength(getChapterHtml(index));
            } catch (System.Exception) {
            }
            lengths.Add(length);
            total += length;
        }
        // When every chapter measures 0, for example three empty chapters, no JSON is produced,
        // and SaveChapterStats ignores the empty string.
        if (total <= 0d) {
            return string.Empty;
        }
        return valtara.Business.MyBook.Model.ChapterStatItem.ToJsonString(lengths);
    }
    public static void SaveChapterStats(valtara.Business.MyBook.Model.Book book, string statsJson, IBookRepository repository) {
        if (book == null || string.IsNullOrEmpty(statsJson) || repository == null) {
            return;
        }
        // The book is updated before SaveBook so that the saved book includes the stats; sync runs
        // only after saving, and only when a callback is returned.
        book.LocalChapterStat = statsJson;
        repository.SaveBook(book);
        repository.GetSyncOptions()?.Invoke();
    }
}
