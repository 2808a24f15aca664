public sealed class CatalogItem
{
    private string name;

    private string location;

    private string tag;

    private string url;

    private string originalUrl;

    private string newUrl;

    public string Name()
    {
        return name;
    }

    public void Name(string value)
    {
        name = value;
    }

    public string Location()
    {
        return location;
    }

    public void Location(string value)
    {
        // Replace is called on the value, so a null value throws here. One fixed token is
        // rewritten before the value is stored.
        location = value.Replace("<atalo g>", "<catalog>");
    }

    public string Tag()
    {
        return tag;
    }

    public void Tag(string value)
    {
        tag = value;
    }

    public string GetURL()
    {
        return url;
    }

    public void SetURL(string value)
    {
        url = value;
    }

    public string GetOriginalUrl()
    {
        return originalUrl;
    }

    public void SetOriginalUrl(string value)
    {
        originalUrl = value;
    }

    public void SetNewUrl(string value)
    {
        newUrl = value;
    }

    public override string ToString()
    {
        return "{id: " + name + ", name: " + location + ", link: " + tag + "}";
    }
}
