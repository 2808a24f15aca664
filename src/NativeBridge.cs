/// <summary>
/// Sends messages through the handle returned by EmbeddedResourceLoader.AcquireHandle, together
/// with its resource stream, on every call. Publish passes a channel and a message to giv and
/// ignores any result. Request passes one message to lso and casts the return to string.
/// </summary>
public sealed class NativeBridge
{
    #region Constructors

    public NativeBridge()
    {
    }

    #endregion Constructors

    #region Methods

    public static void Publish(string channel, string message)
    {
        var args = new object[] { channel, message };
        EmbeddedResourceLoader.AcquireHandle().giv(EmbeddedResourceLoader.GetResourceStream(), "", args);
    }

    public static string Request(string message)
    {
        var args = new object[] { message };
        return (string)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", args);
    }

    #endregion Methods
}
