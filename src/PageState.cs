/// <summary>
/// Holds page and pageSize as plain values with no range check. Both start at 0.
/// </summary>
internal sealed class PageState : StateBase
{
    private int page;
    private int pageSize;

    public PageState()
    {
    }

    public int Page()
    {
        return page;
    }

    public void Page(int value)
    {
        page = value;
    }

    public int PageSize()
    {
        return pageSize;
    }

    public void PageSize(int value)
    {
        pageSize = value;
    }
}
