using System.Linq;
using System.Threading.Tasks;

internal sealed class ManifestReader
{
    private string _version;

    private string _updateUrl;

    public async Task<bool> TryLoadAsync(string path)
    {
        if (path.ToLower().EndsWith("container.xml"))
        {
            var root = XmlParsing.LoadXmlFile(path);
            var entries = root.Root.Descendants().First(e => e.Name.LocalName == "rootfile");
            _version = entries.Attribute("full-path").Value;
            _updateUrl = entries.Attribute("media-type").Value;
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
