/*
 * Extracts name and id pairs from HTML text with one regex, yielding each match lazily as a
 * key-value pair.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class KeyValueParser
{
    /// <summary>
    /// Matches a quoted name, a space, a semicolon, then an id; neither part may contain a
    /// semicolon or quote, so "Alice" ;42 yields Alice and 42.
    /// </summary>
    private static readonly Regex rgx = new Regex("\"(?<name>[^\\;\"]+)\" \\;(?<id>[^\\;\"]+)");

    public static IEnumerable<KeyValuePair<string, string>> RegexReader(string exHtml)
    {
        // Because this is an iterator, the null check runs on first enumeration, not at call time.
        if (exHtml == null)
        {
            throw new System.ArgumentException("No html source passed to the text parser.");
        }
        else
        {
            foreach (Match item in rgx.Matches(exHtml))
            {
                yield return new KeyValuePair<string, string>(item.Groups["name"].Value, item.Groups["id"].Value);
            }
        }
    }
}
