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
