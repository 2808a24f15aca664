/// <summary>
/// A news-feed banner as IEventSubscriber hands it on (NewsBubbleManager).
/// </summary>
internal sealed class UrlBuilder
{
}
