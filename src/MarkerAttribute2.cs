using System;

/// <summary>
/// Attribute that marks the MarkerAttribute class.
/// </summary>
internal sealed class MarkerAttribute2 : Attribute
{
}
