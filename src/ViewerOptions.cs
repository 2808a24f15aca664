/// <summary>
/// What the EPUB reader is opened with: the book id (PageIndex), the strings handed to the chapter
/// renderer, the date of the locally saved position (Edition, "yyyy-MM-dd HH:mm:ss") and whether
/// the book opens at its start (IsEnabled).
/// </summary>
public sealed class ViewerOptions
{
    public string PageIndex { get; set; }

    public string Title { get; set; }

    public string Subject { get; set; }

    public string Keywords { get; set; }

    public string Publisher { get; set; }

    public string Language { get; set; }

    public string Edition { get; set; }

    public bool IsEnabled { get; set; }
}
