/*
 * Loads an ordered list of items and one default item from an XML file, reading it in one of two
 * layouts chosen by extension: a custom layout with CurrentImages and Overlay elements, or an EPUB
 * package (.opf) whose manifest and spine give the items. LoadAsync fills the shared _images list
 * and _overlayImage, and GetItems, GetDefaultItem, AddItem, SetItems and ToString then read or
 * change that same state. _images is null until LoadAsync or SetItems has run, so AddItem and
 * ToString depend on one of those being called first.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#endregion

public sealed class ItemCatalog
{
    /// <summary>
    /// Items in display or reading order; GetItems hands out this same list instance.
    /// </summary>
    private List<CatalogItem> _images;
    /// <summary>
    /// Default item returned by GetDefaultItem; either load branch may set it.
    /// </summary>
    private CatalogItem _overlayImage;
    private string file = String.Empty;

    /// <summary>
    /// Returns false for any file without an .xml extension or when the document cannot be loaded;
    /// the list is reset to empty before either check.
    /// An .opf file is read as an EPUB package.
    /// </summary>
    public async Task<bool> LoadAsync(string file, string webContent)
    {
        // _overlayImage is not cleared here, so a default from an earlier call carries over unless
        // this load replaces it.
        _images = new List<CatalogItem>();
        this.file = file;
                            
        // ToLower makes the match case-insensitive, so "Scheme.XML" takes this branch.
        if (file.ToLower().EndsWith(".xml"))
        {
            var xDocument = XmlParsing.LoadXmlFile(file);
            if (xDocument != null)
            {
                // The root must contain both CurrentImages and Overlay, because their members are
                // read below with no null check.
                var currentImages = xDocument.Root.Element("CurrentImages");
                Dictionary<string, CatalogItem> allImages = new Dictionary<string, CatalogItem>();
                List<string> currentNames = new List<string>();
                var OverlayUrl = xDocument.Root.Element("Overlay");
                var overlayFileUrl = "";
                
                // A missing Image attribute yields null, which the override check further down
                // skips.
                overlayFileUrl = OverlayUrl.Attribute("Image")?.Value;

                var schemeImageNodes = currentImages.Elements("Image");
                foreach (var schemeImageNode in schemeImageNodes)
                {
                    var key = schemeImageNode.Attribute("key")?.Value ?? string.Empty;
                    
                    var sImage = new CatalogItem();
                    // Url, OriginalUrl and NewUrl are required; reading .Value of a missing
                    // attribute throws.
                    sImage.SetURL(schemeImageNode.Attribute("Url").Value);
                    sImage.SetOriginalUrl(schemeImageNode.Attribute("OriginalUrl").Value);
                    sImage.SetNewUrl(schemeImageNode.Attribute("NewUrl").Value);
                    
                    // The BackgroundImage entry becomes the default and never enters the
                    // dictionary, so it cannot appear in the list.
                    if (key == "BackgroundImage")
                    {
                        this._overlayImage = sImage;
                    }
                    else
                    {
                        // Keyed by Url; a second entry with the same Url makes Add throw
                        // ArgumentException.
                        allImages.Add(sImage.GetURL(), sImage);
                    }
                }

                // The list order comes from CurrentName elements under Overlay, not from the order
                // of the Image elements.
                var currentListNodes = OverlayUrl.Elements("CurrentName");
                foreach (var currentListNode in currentListNodes)
                {
                    currentNames.Add(currentListNode.Attribute("Name").Value);
                }

                // An Overlay Image naming a known Url replaces the BackgroundImage default: with
                // BackgroundImage a.png and Image="b.png" present, the default becomes b.png.
                if (overlayFileUrl != null && allImages.ContainsKey(overlayFileUrl))
                {
                    this._overlayImage = allImages[overlayFileUrl];
                }

                // Names with no matching Url are skipped, and a name listed twice adds the same
                // item twice.
                foreach (var key in currentNames)
                {
                    if (allImages.ContainsKey(key))
                    {
                        this._images.Add(allImages[key]);
                    }
                }

                return true;
            }

            return false;
        }

        // An .opf file is an EPUB package: its manifest items in the order of its spine.
        if (file.ToLower().EndsWith(".opf"))
        {
            var xDocument = XmlParsing.LoadXmlFile(file);
            if (xDocument != null)
            {
                Dictionary<string, CatalogItem> allImages = new Dictionary<string, CatalogItem>();
                // First throws InvalidOperationException when there is no spine; matching on
                // LocalName ignores the OPF namespace.
                var spine = xDocument.Root.Elements().First(e => e.Name.LocalName == "spine");

                // Manifest items are keyed by id; the navigation document (EPUB 3) or the item
                // the spine names as its toc (EPUB 2) becomes the default item.
                foreach (var schemeImageNode in xDocument.Root.Descendants().Where(e => e.Name.LocalName == "item"))
                {
                    var sImage = new CatalogItem();
                    sImage.Name(schemeImageNode.Attribute("id").Value);
                    sImage.Location(schemeImageNode.Attribute("href").Value);
                    sImage.Tag(schemeImageNode.Attribute("media-type")?.Value);
                    // A repeated manifest id makes Add throw ArgumentException.
                    allImages.Add(sImage.Name(), sImage);
                    // Properties are split on spaces, so "nav scripted" counts; only the first nav
                    // item is taken while no default exists.
                    if (this._overlayImage == null && (schemeImageNode.Attribute("properties")?.Value ?? "").Split(' ').Contains("nav"))
                    {
                        this._overlayImage = sImage;
                    }
                }

                var tocId = spine.Attribute("toc")?.Value;
                // A toc id that resolves overrides the nav item, so it wins when a package has
                // both.
                if (tocId != null && allImages.ContainsKey(tocId))
                {
                    this._overlayImage = allImages[tocId];
                }

                // The result keeps the reading order of the spine and skips ids with no item.
                foreach (var itemRef in spine.Elements().Where(e => e.Name.LocalName == "itemref"))
                {
                    // idref is required; an itemref naming an id more than once adds that item
                    // more than once.
                    if (allImages.TryGetValue(itemRef.Attribute("idref").Value, out var item))
                    {
                        this._images.Add(item);
                    }
                }

                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Adds only when both URL and OriginalUrl are non-null (NewUrl is not checked), and the return
    /// value reports whether it was added.
    /// </summary>
    public bool AddItem(CatalogItem schemeImage)
    {
        if (schemeImage.GetURL() != null && schemeImage.GetOriginalUrl() != null)
        {
            this._images.Add(schemeImage);
        }

        return (schemeImage.GetURL() != null && schemeImage.GetOriginalUrl() != null);
    }

    public List<CatalogItem>? GetItems()
    {
        return this._images;
    }

    public void SetItems(List<CatalogItem> images)
    {
        // Stores the given reference as is, so later changes by the caller show up in GetItems and
        // ToString.
        this._images = images;
    }

    public CatalogItem? GetDefaultItem()
    {
        return this._overlayImage;
    }
    
    public override string ToString()
    {
        // Each item is followed by ", ", so two items give "Theme[a, b, ]" and an empty list gives
        // "Theme[]".
        var images = string.Empty;
        foreach (var t in _images)
        {
            images += t + ", ";
        }

        return @"Theme[" + images + "]";
    }
}
