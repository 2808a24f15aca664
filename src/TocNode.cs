using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

/// <summary>
/// One entry of an EPUB table of contents, read from the book's NCX file (EPUB 2) or its
/// navigation document (EPUB 3). Entries come as one list in reading order; Indent holds two
/// spaces per level of nesting.
/// </summary>
public sealed class TocNode
{
    public string Title;

    public string Link;

    public string Indent;

    public static async Task<List<TocNode>> LoadAsync(string path)
    {
        // A navigation document is XHTML and usually starts with a DOCTYPE, which is skipped.
        XDocument document;
        using (XmlReader reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, Async = true }))
        {
            document = await XDocument.LoadAsync(reader, LoadOptions.None, System.Threading.CancellationToken.None);
        }
        List<TocNode> list = new List<TocNode>();
        if (document.Root.Name.LocalName == "ncx")
        {
            XElement navMap = document.Root.Elements().First(e => e.Name.LocalName == "navMap");
            AddNavPoints(navMap, 0, list);
        }
        else
        {
            XElement nav = document.Root.Descendants().Where(e => e.Name.LocalName == "nav")
                .OrderByDescending(e => e.Attributes().Any(a => a.Name.LocalName == "type" && a.Value == "toc"))
                .FirstOrDefault();
            XElement ol = nav?.Elements().FirstOrDefault(e => e.Name.LocalName == "ol");
            if (ol != null)
            {
                AddListItems(ol, 0, list);
            }
        }
        return list;
    }

    private static void AddNavPoints(XElement parent, int level, List<TocNode> list)
    {
        foreach (XElement point in parent.Elements().Where(e => e.Name.LocalName == "navPoint"))
        {
            XElement label = point.Elements().FirstOrDefault(e => e.Name.LocalName == "navLabel");
            XElement content = point.Elements().FirstOrDefault(e => e.Name.LocalName == "content");
            list.Add(new TocNode
            {
                Title = label?.Value.Trim(),
                Link = content?.Attribute("src")?.Value,
                Indent = new string(' ', level * 2)
            });
            AddNavPoints(point, level + 1, list);
        }
    }

    private static void AddListItems(XElement ol, int level, List<TocNode> list)
    {
        foreach (XElement li in ol.Elements().Where(e => e.Name.LocalName == "li"))
        {
            XElement anchor = li.Elements().FirstOrDefault(e => e.Name.LocalName == "a" || e.Name.LocalName == "span");
            list.Add(new TocNode
            {
                Title = anchor?.Value.Trim(),
                Link = anchor?.Attribute("href")?.Value,
                Indent = new string(' ', level * 2)
            });
            XElement child = li.Elements().FirstOrDefault(e => e.Name.LocalName == "ol");
            if (child != null)
            {
                AddListItems(child, level + 1, list);
            }
        }
    }

    /// <summary>
    /// This entry when its link, without an anchor, is the given chapter href; else null.
    /// </summary>
    public TocNode FindByLink(string href)
    {
        if (Link == null || href == null)
        {
            return null;
        }
        string file = Link.Split('#')[0];
        return file == href || href.EndsWith("/" + file) ? this : null;
    }
}
