/// <summary>
/// Clears the low 24 bits of an int, keeping its top byte.
/// </summary>
internal static class ByteMasks
{
    public static int MaskHighByte(int value)
    {
        return value & -16777216;
    }
}
