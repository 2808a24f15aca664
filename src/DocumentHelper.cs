/*
 * Text and file helpers that rewrite markup strings with regular expressions and fixed fragments
 * from CallerCheck.GetString. They also build HTML pages around content, read files from isolated
 * storage or the app folder, and convert status codes to names and back. Most rewriters scan the
 * input for matches, derive a replacement from each match, and apply string.Replace to a working
 * copy, so every occurrence of a matched text changes. The one shared state is the static
 * operations field, which locates the current user's folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

internal sealed class DocumentHelper
{
    public DocumentHelper()
    {
    }

    /// <summary>
    /// Set once when the class is first used; GetLatestCollectionFile reads the current user from
    /// it.
    /// </summary>
    private static IAsyncOperations operations = ServiceRegistry.GetHostProvider();

    public static string ReadFileAsBase64(string a)
    {
        // ResolveImageReferences applies the same substitution to the paths it resolves.
        a = a.Replace(CallerCheck.GetString(1061126241), CallerCheck.GetString(1061128087));
        IsolatedStorageFile userStoreForApplication = IsolatedStorageFile.GetUserStoreForApplication();
        using IsolatedStorageFileStream isolatedStorageFileStream = new(a, FileMode.Open, FileAccess.Read, userStoreForApplication);
        // The buffer is sized from the stream length, so a single Read call is asked for the whole
        // file.
        byte[] array = new byte[isolatedStorageFileStream.Length];
        isolatedStorageFileStream.Read(array, 0, array.Length);
        isolatedStorageFileStream.Flush();
        return Convert.ToBase64String(array);
    }

    public static string RemoveMatches(string a)
    {
        string value = a;
        MatchCollection matchCollection = Regex.Matches(a, CallerCheck.GetString(1061128095));
        foreach (Match item in matchCollection)
        {
            string str = item.ToString();
            // Replace removes every copy of the matched text, so a later match with the same text
            // finds nothing left to remove.
            value = value.Replace(str, string.Empty);
        }

        return value;
    }

    public static string ReplaceTokens(string a)
    {
        string text = a;
        foreach (Match item in Regex.Matches(a, CallerCheck.GetString(1061128073)))
        {
            string text2 = item.ToString();
            // The inner pattern is matched against a lower-cased copy. Its position and length
            // then cut the same span from the original-case text: a match whose inner text starts
            // at 4 with length 5 yields characters 4 to 8.
            string text3 = XmlParsing.FirstMatch(text2.ToLower(), CallerCheck.GetString(1061128155));
            int num = text2.ToLower().IndexOf(text3);
            int num2 = text3.Length;
            string text4 = text2.Substring(num, num2);
            // Every occurrence of that span in the whole text is replaced, not only the one inside
            // this match.
            text = text.Replace(text4, CallerCheck.GetString(1061128087));
        }

        return text;
    }

    public static string ScalePercentages(string a, double d)
    {
        // A zero factor returns the input untouched instead of turning every value into 0.
        if (d == 0.0)
        {
            return a;
        }

        string text = a;
        foreach (Match item in Regex.Matches(a, CallerCheck.GetString(1061128141)))
        {
            string text2 = item.ToString();
            if (text2.Contains(CallerCheck.GetString(1061127965)) && text2.Contains(CallerCheck.GetString(1061127941)))
            {
                int num = text2.IndexOf(CallerCheck.GetString(1061127941));
                int num2 = text2.IndexOf(CallerCheck.GetString(1061127965));
                // Takes the characters strictly between the two delimiters. If the first sits at
                // index 3 and the second at 8, the substring starts at 4 with length 4.
                string s = text2.Substring(num + 1, num2 - 1 - num);
                try
                {
                    // A value that does not parse throws here and is caught below, which leaves
                    // that match unchanged.
                    double num3 = double.Parse(s, CultureInfo.InvariantCulture);
                    // Scales the number by d percent: 50 with d = 800 becomes 400, formatted
                    // invariantly between two fixed fragments.
                    string text3 = CallerCheck.GetString(1061127949) + (d * num3 / 100.0).ToString(CultureInfo.InvariantCulture) + CallerCheck.GetString(1061127994);
                    text = text.Replace(text2, text3);
                }
                catch (Exception)
                {
                }
            }
        }

        return text;
    }

    public static void GetImageSize(string a, out int b, out int c)
    {
        try
        {
            // The path is the app root, a separator fragment and the relative name. DelayCreation
            // postpones decoding, while the frame still reports its pixel size.
            BitmapFrame bitmapFrame = BitmapFrame.Create(new Uri(AppPaths.GetAppRoot() + CallerCheck.GetString(1061127968) + a), BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
            b = bitmapFrame.PixelWidth;
            c = bitmapFrame.PixelHeight;
        }
        catch (Exception)
        {
            // Any failure, such as a missing file or a malformed path, reports both dimensions as
            // 0.
            c = 0;
            b = 0;
        }
    }

    public static string TrimToLastDelimiter(string a)
    {
        // Keeps the text up to seven characters past the start of the marker's last occurrence: a
        // marker at index 20 yields the first 27 characters.
        return a.Substring(0, a.LastIndexOf(CallerCheck.GetString(1061127976)) + 7);
    }

    public static string ReplaceDelimitedValues(string a, string e)
    {
        string text = a;
        foreach (string text2 in XmlParsing.FindElements(a, CallerCheck.GetString(1061128015), new string[] { CallerCheck.GetString(1061128026) }))
        {
            string text3 = XmlParsing.FirstMatch(text2, CallerCheck.GetString(1061128026));
            string text4 = null;
            if (text3.Contains(CallerCheck.GetString(1061128055)))
            {
                // The start is one past the first delimiter, and the length runs to just before
                // the last one: delimiters at 5 and 12 give start 6 and length 6. A single
                // occurrence gives a negative length, so the value is skipped.
                int num = text3.IndexOf(CallerCheck.GetString(1061128055)) + 1;
                int num2 = text3.LastIndexOf(CallerCheck.GetString(1061128055)) - 1 - num + 1;
                if (num2 > 0)
                {
                    text4 = text3.Substring(num, num2);
                }
            }
            else if (text3.Contains(CallerCheck.GetString(1061128813)))
            {
                // The second delimiter is tried only when the first is absent from the attribute
                // text, with the same arithmetic.
                int num3 = text3.IndexOf(CallerCheck.GetString(1061128813)) + 1;
                int num4 = text3.LastIndexOf(CallerCheck.GetString(1061128813)) - 1 - num3 + 1;
                if (num4 > 0)
                {
                    text4 = text3.Substring(num3, num4);
                }
            }

            if (text4 != null)
            {
                string text5 = CallerCheck.GetString(1061128063) + text4 + CallerCheck.GetString(1061127832);
                // The whole attribute text is replaced by the rebuilt form wherever it occurs in
                // the document.
                text = text.Replace(text3, text5);
            }
        }

        return text;
    }

    public static string InsertSizeMarkers(string a, int e)
    {
        string text = a;
        if (text.Contains(CallerCheck.GetString(1061127822)))
        {
            string str = CallerCheck.GetString(1061127856) + e + CallerCheck.GetString(1061127886);
            // Each fragment carrying e goes directly before the first occurrence of its anchor.
            // The second anchor is looked up after the first insertion, so its index already
            // accounts for the longer text.
            text = text.Insert(text.IndexOf(CallerCheck.GetString(1061127822)), str);
        }

        if (text.Contains(CallerCheck.GetString(1061127929)))
        {
            string str2 = CallerCheck.GetString(1061127917) + e + CallerCheck.GetString(1061127886);
            text = text.Insert(text.IndexOf(CallerCheck.GetString(1061127929)), str2);
        }

        return text;
    }

    public static string ScaleSizeAttribute(string a, int e)
    {
        string text = a;
        if (text.Contains(CallerCheck.GetString(1061127929)))
        {
            // Takes 7 percent of e with integer division, so 250 gives 17 and any e from 0 to 14
            // gives 0.
            int num = e * 7 / 100;
            string str = CallerCheck.GetString(1061127740) + num + CallerCheck.GetString(1061127760);
            // Unlike InsertSizeMarkers, this replaces every occurrence of the anchor instead of
            // inserting before the first one.
            text = text.Replace(CallerCheck.GetString(1061127929), str);
        }

        return text;
    }

    public static string InsertPlaceholder(string a)
    {
        string value = a;
        if (value.Contains(CallerCheck.GetString(1061127748)))
        {
            string str = CallerCheck.GetString(1061127798);
            // Uses the same anchor as InsertResolvedContent; without the anchor the input comes
            // back unchanged.
            value = value.Insert(value.IndexOf(CallerCheck.GetString(1061127748)), str);
        }

        return value;
    }

    public static string InsertResolvedContent(string a, string e, int s, double v)
    {
        string text = a;
        if (text.Contains(CallerCheck.GetString(1061127748)))
        {
            // The page is built only when the anchor is present, and it is inserted before the
            // anchor's first occurrence.
            string str = BuildHtmlPage(e, s, v);
            text = text.Insert(text.IndexOf(CallerCheck.GetString(1061127748)), str);
        }

        return text;
    }

    public static string BuildHtmlPage(string a, int e, double s)
    {
        string text = CallerCheck.GetString(1061127664);
        text += CallerCheck.GetString(1061127476);
        text += CallerCheck.GetString(1061127236);
        text += CallerCheck.GetString(1061133243);
        text += CallerCheck.GetString(1061132978);
        // The content a is placed twice, here and further down, each time between its own pair of
        // fragments. The value s is appended at the end and formatted with the current culture.
        text = text + CallerCheck.GetString(1061132916) + a + CallerCheck.GetString(1061132714);
        text += CallerCheck.GetString(1061132798);
        text += CallerCheck.GetString(1061132292);
        text += CallerCheck.GetString(1061132398);
        text += CallerCheck.GetString(1061134327);
        text += CallerCheck.GetString(1061134072);
        text += CallerCheck.GetString(1061133782);
        text += CallerCheck.GetString(1061133323);
        text = text + CallerCheck.GetString(1061131046) + a + CallerCheck.GetString(1061130773);
        text += CallerCheck.GetString(1061130809);
        text += CallerCheck.GetString(1061130709);
        text += CallerCheck.GetString(1061130613);
        text += CallerCheck.GetString(1061130495);
        text = text + CallerCheck.GetString(1061130479) + string.Empty + CallerCheck.GetString(1061130254) + s + CallerCheck.GetString(1061130277);
        return text;
    }

    public static string BuildEmptyHtmlPage(string a, int e, double s)
    {
        string text = CallerCheck.GetString(1061132164);
        // Ends with the same three fragments and value s as BuildHtmlPage, so both pages close
        // identically while their openings differ.
        text = text + CallerCheck.GetString(1061130479) + string.Empty + CallerCheck.GetString(1061130254) + s + CallerCheck.GetString(1061130277);
        return text;
    }

    public static string WrapInTemplate(string a)
    {
        // The argument appears twice, between three fixed fragments.
        return CallerCheck.GetString(1061132237) + a + CallerCheck.GetString(1061132258) + a + CallerCheck.GetString(1061132036);
    }

    public static string MapFontCharacters(string a)
    {
        Encoding.UTF8.GetBytes(a);
        Encoding.Unicode.GetBytes(a);
        char[] array = a.ToCharArray();
        int num = 0;
        // The loop starts at index 1, so the first character is copied unchanged.
        for (int i = 1; i <= array.Length - 1; i++)
        {
            // OR-ing in 65536 and subtracting it again gives back the plain code unit, since a
            // char never exceeds 65535.
            num = (array[i] | 65536) - 65536;
            // The branches together move each code point from 63232 through 63258 into 3597 to
            // 3661, by fixed offsets or single substitutions; 63251 minus 59595 gives 3656. They
            // also turn 3653 into 3634, and every other character keeps its code.
            if (num - 59595 >= 3656 && num - 59595 <= 3660)
            {
                num -= 59595;
            }
            else if (num - 59581 >= 3656 && num - 59581 <= 3660)
            {
                num -= 59581;
            }
            else if (num - 59586 >= 3656 && num - 59586 <= 3660)
            {
                num -= 59586;
            }
            else if (num - 59597 >= 3636 && num - 59597 <= 3639)
            {
                num -= 59597;
            }
            else if (num == 63248)
            {
                num = 3633;
            }
            else if (num == 63249)
            {
                num = 3661;
            }
            else if (num == 63250)
            {
                num = 3655;
            }
            else if (num - 59616 >= 3640 && num - 59616 <= 3642)
            {
                num -= 59616;
            }
            else if (num == 63232)
            {
                num = 3600;
            }
            else if (num == 63247)
            {
                num = 3597;
            }
            else if (num == 3653)
            {
                num = 3634;
            }

            array[i] = (char)num;
        }

        return new string(array);
    }

    public static string GetLatestCollectionFile()
    {
        string userID = operations.GetCurrentUser().UserID;
        // Files are looked up in a folder under the app root named by the current user's id.
        string path = Path.Combine(AppPaths.GetAppRoot(), CallerCheck.GetString(1061132042), userID);
        try
        {
            // Names ending in the excluded suffix are filtered out case-insensitively. The first
            // remaining path, in the order Directory.GetFiles lists them, is returned.
            string[] array = Directory.GetFiles(path, CallerCheck.GetString(1061132089)).Where(name => !name.EndsWith(CallerCheck.GetString(1061132904), StringComparison.InvariantCultureIgnoreCase)).ToArray();
            if (array.Length == 0)
            {
                return string.Empty;
            }

            return array[0];
        }
        catch
        {
            // A missing folder or any other failure while listing is treated like finding no file.
            return string.Empty;
        }
    }

    public static string GetCollectionFileUrl()
    {
        string thumbnailBlob = GetLatestCollectionFile();
        string text;
        if (!string.IsNullOrEmpty(thumbnailBlob))
        {
            // Only the file name is escaped and placed in the URL; the folder path is not.
            string value = Uri.EscapeDataString(Path.GetFileName(thumbnailBlob));
            text = CallerCheck.GetString(1061132079) + value + CallerCheck.GetString(1061131967);
        }
        else
        {
            text = string.Empty;
        }

        // The closing fragment is appended in both cases, so with no file the result is that
        // fragment alone.
        return text + CallerCheck.GetString(1061131986);
    }

    public static string MapLocalizedLabel(string a)
    {
        // Comparisons are exact and case-sensitive; any other label, including null, is returned
        // as given.
        if (a == CallerCheck.GetString(1061137335))
        {
            return CallerCheck.GetString(1061137341);
        }

        if (a == CallerCheck.GetString(1061137320))
        {
            return CallerCheck.GetString(1061137351);
        }

        if (a == CallerCheck.GetString(1061137381))
        {
            return CallerCheck.GetString(1061137171);
        }

        return a;
    }

    public static string GetStatusName(int a)
    {
        switch (a)
        {
            case -3:
                return CallerCheck.GetString(1061137163);
            case -2:
                return CallerCheck.GetString(1061137212);
            case -1:
                return CallerCheck.GetString(1061137198);
            case 0:
                return CallerCheck.GetString(1061137234);
            case 1:
                return CallerCheck.GetString(1061137221);
            case 2:
                return CallerCheck.GetString(1061137225);
            case 3:
                return CallerCheck.GetString(1061137275);
            case 4:
                return CallerCheck.GetString(1061137260);
            case 5:
                return CallerCheck.GetString(1061137053);
            default:
                // Codes outside -3 to 5 get the same name as 0.
                return CallerCheck.GetString(1061137234);
        }
    }

    public static int ParseStatusCode(string a)
    {
        // The inverse of GetStatusName, rebuilt on each call: for n from -3 to 5,
        // ParseStatusCode(GetStatusName(n)) returns n.
        Dictionary<string, int> dictionary = new Dictionary<string, int>
        {
            { CallerCheck.GetString(1061137163), -3 },
            { CallerCheck.GetString(1061137212), -2 },
            { CallerCheck.GetString(1061137198), -1 },
            { CallerCheck.GetString(1061137234), 0 },
            { CallerCheck.GetString(1061137221), 1 },
            { CallerCheck.GetString(1061137225), 2 },
            { CallerCheck.GetString(1061137275), 3 },
            { CallerCheck.GetString(1061137260), 4 },
            { CallerCheck.GetString(1061137053), 5 }
        };
        // Null or an unknown name yields 0, the same fallback GetStatusName uses.
        if (a == null || !dictionary.TryGetValue(a, out var value))
        {
            return 0;
        }

        return value;
    }

    private static string RemoveLastCharacter(string a)
    {
        if (string.IsNullOrEmpty(a))
        {
            return a;
        }

        return a.Substring(0, a.Length - 1);
    }

    private static string TrimTrailingMarker(string a)
    {
        string text = CallerCheck.GetString(1061137038);
        // Cuts at the last occurrence of the marker, which is the trailing one because the text
        // ends with it.
        return a.EndsWith(text) ? a.Substring(0, a.LastIndexOf(text)) : a;
    }

    public static string ResolveImageReferences(string a, string e, double s, double v)
    {
        // Takes the later of the two separator positions in e, so the base directory is e up to
        // its last separator, followed by the first separator fragment.
        int num = e.LastIndexOf(CallerCheck.GetString(1061137075));
        if (e.LastIndexOf(CallerCheck.GetString(1061127968)) > num)
        {
            num = e.LastIndexOf(CallerCheck.GetString(1061127968));
        }

        string text = e.Substring(0, num) + CallerCheck.GetString(1061137075);
        string text2 = a;
        string pattern = CallerCheck.GetString(1061137083);
        foreach (Match item in Regex.Matches(a, pattern))
        {
            // A tag that fails to parse, lacks the attribute or throws for any other reason is
            // skipped without changing the text.
            try
            {
                string text3 = item.Value;
                if (text3.EndsWith(CallerCheck.GetString(1061137038)))
                {
                    text3 = TrimTrailingMarker(text3);
                }

                // The last character is swapped for the closing fragment so that XDocument.Parse
                // can read the tag as a single element.
                if (!text3.EndsWith(CallerCheck.GetString(1061136913)))
                {
                    text3 = RemoveLastCharacter(text3) + CallerCheck.GetString(1061136913);
                }

                string text4 = XDocument.Parse(text3).Root.Attribute(CallerCheck.GetString(1061136920)).Value.Trim();
                // Empty values and values starting with either excluded prefix are left unchanged.
                if (!string.IsNullOrEmpty(text4) && !text4.StartsWith(CallerCheck.GetString(1061136910)) && !text4.StartsWith(CallerCheck.GetString(1061136944)))
                {
                    string text5 = text4.Replace(CallerCheck.GetString(1061126241), CallerCheck.GetString(1061128087)).Replace('/', '\\');
                    string text6 = text;
                    string text7 = text5;
                    if (text6.Contains(CallerCheck.GetString(1061137075)))
                    {
                        text6 = text6.Replace('/', '\\');
                    }

                    // Each leading prefix has its first three characters stripped, and the base
                    // loses one folder. A base ending in a separator splits with an empty last
                    // part, so keeping all but the last two parts drops that empty part and one
                    // folder: parts C:, a, b and an empty part keep C: and a.
                    while (text7.StartsWith(CallerCheck.GetString(1061136929)))
                    {
                        text7 = text7.Substring(3, text7.Length - 3);
                        string[] array = text6.Split('\\');
                        text6 = string.Empty;
                        for (int i = 0; i < array.Length - 2; i++)
                        {
                            text6 = text6 + array[i] + CallerCheck.GetString(1061127968);
                        }
                    }

                    string text8 = text6 + text7;
                    // References whose resolved file does not exist are left unchanged.
                    if (!File.Exists(text8))
                    {
                        continue;
                    }

                    string key = item.ToString();
                    string text9 = text3;
                    // The original tag is wrapped with the raw attribute value between fixed
                    // fragments, and every copy of the full match text in the result is replaced.
                    text9 = CallerCheck.GetString(1061136983) + text4 + CallerCheck.GetString(1061136973) + text9 + CallerCheck.GetString(1061137012);
                    if (File.Exists(text8))
                    {
                        text2 = text2.Replace(key, text9);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        return text2;
    }
}
