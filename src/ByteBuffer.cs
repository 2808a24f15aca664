using System;
using System.Collections.Generic;

/// <summary>
/// Plain byte store that StorageFactory falls back to when the SecureString store cannot be used.
/// Writing past the end pads the gap with zeros.
/// </summary>
internal sealed class ByteBuffer : IByteStream
{
    private readonly List<byte> bytes = new List<byte>();

    public int GetLength()
    {
        return bytes.Count;
    }

    public void ReadByte(int index, out byte value)
    {
        if (index < 0 || index >= bytes.Count)
        {
            throw new ArgumentOutOfRangeException();
        }
        value = bytes[index];
    }

    public void ExchangeByte(int index, ref byte value)
    {
        while (bytes.Count <= index)
        {
            bytes.Add(0);
        }
        bytes[index] = value;
    }

    public void Clear()
    {
        bytes.Clear();
    }

    public void Dispose()
    {
        bytes.Clear();
    }
}
