/// <summary>
/// The news bubble being shown: its settings and the address of its image.
/// </summary>
internal sealed class UrlBuilder
{
    private readonly PromoBubble bubble;

    public UrlBuilder(PromoBubble bubble)
    {
        this.bubble = bubble;
    }

    public PromoBubble GetSettings()
    {
        return bubble;
    }

    /// <summary>
    /// The English or the local image path; null when the bubble has none.
    /// </summary>
    public string BuildUrl(bool english)
    {
        string path = english ? bubble.BubbleImgEnPath : bubble.BubbleImgPath;
        return string.IsNullOrEmpty(path) ? null : path;
    }
}
