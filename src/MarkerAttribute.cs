/*
 * An empty attribute with no data; applying it only tags its target.
 */
using System;

[MarkerAttribute2]
internal sealed class MarkerAttribute : Attribute
{
    public MarkerAttribute()
    {
    }
}
