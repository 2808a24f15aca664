/// <summary>
/// Shares one zero-length array per element type, so callers need not allocate new empty arrays.
/// </summary>
internal static class EmptyArray<T>
{
    #region Fields

    public static readonly T[] Empty = new T[0];

    #endregion Fields
}
