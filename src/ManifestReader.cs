using System.Linq;
using System.Threading.Tasks;

internal sealed class ManifestReader
{
    private string _version;

    private string _updateUrl;

    public async Task<bool> TryLoadAsync(string path)
    {
        if (path.ToLower().EndsWith("versions.xml"))
        {
            var root = XmlParsing.LoadXmlFile(path);
            var entries = root.Element("Versions").Element("Win").Element("Practice01");
            _version = entries.Attribute("Version").Value;
            _updateUrl = entries.Attribute("Url").Value;
            return true;
        }
        // The EPUB reader hands in META-INF/container.xml: its OPF package path and media type.
        if (path.ToLower().EndsWith("container.xml"))
        {
            // The package file is the rootfile of the OPF media type; without one the attribute
            // read throws NullReferenceException, which the caller reports as a media type mismatch.
            var root = XmlParsing.LoadXmlFile(path).Root;
            var ns = root.Name.Namespace;
            var rootFile = root.Element(ns + "rootfiles").Elements(ns + "rootfile")
                .FirstOrDefault(e => (string)e.Attribute("media-type") == "application/oebps-package+xml");
            _version = rootFile.Attribute("full-path").Value;
            _updateUrl = rootFile.Attribute("media-type").Value;
            return true;
        }

        return false;
    }

    public string GetFirstAttribute()
    {
        return _version;
    }

    public string GetSecondAttribute()
    {
        return _updateUrl;
    }
}
