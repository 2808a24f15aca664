/*
 * Yields one key/value pair for each match of Matcher against the input, taking both strings from
 * two named groups of the match.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static partial class RegexPairExtractor
{
    public static IEnumerable<KeyValuePair<string, string>> Extract(string input)
    {
        // Because the method is an iterator, this null check runs on first enumeration, not when
        // Extract is called.
        if (input == null)
        {
            throw new ArgumentException(CallerCheck.anw(1061126288));
        }
        MatchCollection matches = Matcher.Matches(input);
        for (int i = 0; i < matches.Count; i++)
        {
            Match match = matches[i];
            yield return new KeyValuePair<string, string>(match.Groups[CallerCheck.anw(1061126278)].Value, match.Groups[CallerCheck.anw(1061126755)].Value);
        }
    }
}
