/*
 * Splits a string into key/value pairs by running one shared regex over it and lazily yielding
 * each match's Key and Value groups, in order of appearance.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static partial class RegexPairExtractor
{
    private static readonly System.Text.RegularExpressions.Regex Matcher = new System.Text.RegularExpressions.Regex(CallerCheck.anw(1061126283));
    public static IEnumerable<KeyValuePair<string, string>> ToPairs(this string text)
    {
        Match match = Matcher.Match(text);
        while (match.Success)
        {
            yield return new KeyValuePair<string, string>(match.Groups["Key"].Value, match.Groups["Value"].Value);
            match = match.NextMatch();
        }
    }
}
