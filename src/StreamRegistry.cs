using System.Collections.Generic;
using System.IO;

internal static class StreamRegistry
{
    private static readonly object _lock = new object();

    private static int nextNumber = 1;
    private static readonly Dictionary<int, MemoryStream> dict = new Dictionary<int, MemoryStream>();

    /// <summary>
    /// Adds the specified stream to the StreamRegistry and closes the provided stream
    /// instance.
    /// </summary>
    /// <param name="stream">The stream to add.</param>
    /// <returns>A new number that references the stream instance.</returns>
    public static int Register(Stream stream, string password)
	{
		if (stream == null) {
			throw new System.ArgumentNullException(nameof(stream));
		}

        lock (_lock)
        {
			try
			{
				var memoryStream = TransformStream(stream, password);
				int number = nextNumber++;
				dict.Add(number, memoryStream);
				return number;
			}
            finally
            {
                stream.Close();
            }
        }
    }

    public static MemoryStream ToMemoryStream(Stream stream)
	{
		var args = new object[] { stream };
		return (MemoryStream)EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), "<1p\"\\V51$L", args);
	}

    public static MemoryStream TransformStream(Stream stream, string password)
    {
        var args = new object[] { stream, password };
        return (MemoryStream)EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), "g7Y48V51$V", args);
    }

    public static MemoryStream ExtractStream(Stream stream)
    {
        var args = new object[] { stream };
        return (MemoryStream)EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), "jIi9BV51$W", args);
    }

    public static MemoryStream StripTrailer(Stream stream)
    {
        stream.Position = 0;
        var buffer = new byte[stream.Length];
        stream.Read(buffer, 0, buffer.Length);
        var lastIndexOf = System.Array.LastIndexOf(buffer, (byte)10);
        if (lastIndexOf > 0 && lastIndexOf + 4 < buffer.Length)
        {
            var buffer2 = new byte[4];
            System.Array.Copy(buffer, lastIndexOf + 1, buffer2, 0, 4);

            var memoryStream = new MemoryStream(buffer);
            memoryStream.Seek(0, SeekOrigin.Begin);
            memoryStream.Write(buffer2, 0, buffer2.Length);

            return memoryStream;
        }
        else
        {
            return new MemoryStream(buffer);
        }
    }

    /// <summary>
    /// Tries to remove the stream with the specified number.
    /// </summary>
    public static void Unregister(int number)
    {
        lock (_lock)
        {
            if (dict.ContainsKey(number))
            {
                var memoryStream = dict[number];
                memoryStream.Close();
                memoryStream.Dispose();
                dict.Remove(number);
            }
        }
    }

    /// <summary>
    /// Clears the underlying dictionary.
    /// </summary>
	public static void DisposeAll()
    {
        lock (_lock)
        {
            foreach (var memoryStream in dict.Values)
            {
                memoryStream.Dispose();
            }
            dict.Clear();
        }
    }

    /// <summary>
    /// Retrieves the a stream with the stream no.
    /// </summary>
    public static MemoryStream Find(int number)
    {
        lock (_lock)
        {
            dict.TryGetValue(number, out MemoryStream memoryStream);
            return memoryStream;
        }
    }
}
