/*
 * Mutable record of edges, size, x/y/z position, index, length, a label and an item list that the
 * constructor creates empty.
 */
using System.Collections.Generic;

internal sealed class LayoutInfo
{
    public int left;

    public int top;

    public int right;

    public int bottom;

    public int width;

    public int height;

    public int x;

    public int y;

    public int z;

    public int index;

    public int length;

    public string label;

    public List<ConfigurationData> items;

    public LayoutInfo()
    {
        items = new List<ConfigurationData>();

    }
}
