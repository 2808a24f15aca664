/// <summary>
/// A news-feed banner as IEventSubscriber hands it on (NewsBubbleManager): the bubble it wraps and
/// the address of its picture in the user's language.
/// </summary>
internal sealed class UrlBuilder
{
    private readonly PromoBubble settings;

    public UrlBuilder(PromoBubble settings)
    {
        this.settings = settings;
    }

    public PromoBubble GetSettings()
    {
        return settings;
    }

    /// <summary>The English picture when asked for and there is one, otherwise the default picture; null without one.</summary>
    public string BuildUrl(bool english)
    {
        string path = english && !string.IsNullOrEmpty(settings.BubbleImgEnPath) ? settings.BubbleImgEnPath : settings.BubbleImgPath;
        return string.IsNullOrEmpty(path) ? null : path;
    }
}
