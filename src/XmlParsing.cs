using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Linq;

internal sealed class XmlParsing
{
    public XmlParsing()
    {
    }

    public static string RemoveMatches(string content)
    {
        return Regex.Replace(content, CallerCheck.anw(1061138317), string.Empty);
    }

    public static XDocument ParseCleanXml(string content)
    {
        content = XmlParsing.RemoveMatches(content);
        return System.Xml.Linq.XDocument.Parse(content);
    }

    public static XDocument LoadXmlFile(string filePath)
    {
        if (!System.IO.File.Exists(filePath))
        {
            return null;
        }

        System.Xml.Linq.XDocument xDocument;
        using (FileStream fileStream = System.IO.File.OpenRead(filePath))
        {
            xDocument = System.Xml.Linq.XDocument.Load(fileStream);
        }

        return System.Xml.Linq.XDocument.Parse(XmlParsing.RemoveMatches(xDocument.Root.ToString()));
    }

    public static List<string> FindElements(string xmlContent, string tagName)
    {
        return XmlParsing.FindElements(xmlContent, tagName, new string[0]);
    }

    public static List<string> FindElements(string xmlContent, string[] requireTagNameList)
    {
        return XmlParsing.FindElements(xmlContent, string.Empty, requireTagNameList);
    }

    public static List<string> FindElements(string xmlContent, string tagName, string[] requireTagNameList)
    {
        string pattern;
        List<string> elements = new List<string>();
        pattern = CallerCheck.anw(1061138337) + tagName;
        pattern = string.Concat(pattern, CallerCheck.anw(1061138345));
        pattern = pattern + CallerCheck.anw(1061138397) + tagName + CallerCheck.anw(1061138372);
        foreach (Match match in Regex.Matches(xmlContent, pattern))
        {
            string element = match.ToString();
            bool hasAllTags = true;
            string[] requiredTags = requireTagNameList;
            for (int i = 0; i < requiredTags.Length; i++)
            {
                string valueFromXml = XmlParsing.FirstMatch(element, requiredTags[i]);
                if (valueFromXml == null || string.Empty.Equals(valueFromXml))
                {
                    hasAllTags = false;
                }
            }
            if (hasAllTags)
            {
                elements.Add(element);
            }
        }
        return elements;
    }

    public static string FirstMatch(string xml, string tagName)
    {
        string pattern = tagName + CallerCheck.anw(1061138376);
        string match = Regex.Match(xml, pattern).ToString();
        if (match.Contains(CallerCheck.anw(1061128055)) && match.Contains(CallerCheck.anw(1061128813)))
        {
            if (match.IndexOf(CallerCheck.anw(1061128055)) < match.IndexOf(CallerCheck.anw(1061128813)))
            {
                pattern = tagName + CallerCheck.anw(1061138412);
            }
            else
            {
                pattern = tagName + CallerCheck.anw(1061138183);
            }
            match = Regex.Match(xml, pattern).ToString();
        }
        return match;
    }

    public static List<string> ParseValues(string source)
    {
        source = source.Replace(CallerCheck.anw(1061138226), CallerCheck.anw(1061138214));
        return XmlParsing.CollectValues(System.Xml.Linq.XDocument.Parse(source).Root);
    }

    public static List<string> CollectValues(XElement element)
    {
        List<string> values = new List<string>();
        foreach (XElement child in element.Elements())
        {
            values.Add(child.Value);
            if (System.Linq.Enumerable.Count(child.Elements()) > 0)
            {
                foreach (XElement grandChild in child.Elements())
                {
                    values.AddRange(XmlParsing.CollectValues(grandChild));
                }
            }
        }
        return values;
    }
}
