/// <summary>
/// Stores a start and an end for three paired values: signed indices and unsigned offsets and
/// bounds. Each getter and setter reads or writes one field with no checks, so start may exceed
/// end.
/// </summary>
internal sealed class ScrollRange
{
    /// <summary>
    /// Signed, unlike the offsets and bounds, so negative indices can be stored.
    /// </summary>
    private int startIndex;
    private int endIndex;
    private uint startOffset;
    private uint endOffset;
    private uint startBound;
    private uint endBound;

    public int GetStartIndex()
    {
        return startIndex;
    }

    public void SetStartIndex(int value)
    {
        startIndex = value;
    }

    public int GetEndIndex()
    {
        return endIndex;
    }

    public void SetEndIndex(int value)
    {
        endIndex = value;
    }

    public uint GetStartOffset()
    {
        return startOffset;
    }

    public void SetStartOffset(uint value)
    {
        startOffset = value;
    }

    public uint GetEndOffset()
    {
        return endOffset;
    }

    public void SetEndOffset(uint value)
    {
        endOffset = value;
    }

    public uint GetStartBound()
    {
        return startBound;
    }

    public void SetStartBound(uint value)
    {
        startBound = value;
    }

    public uint GetEndBound()
    {
        return endBound;
    }

    public void SetEndBound(uint value)
    {
        endBound = value;
    }
}
