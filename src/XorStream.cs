/*
 * Wraps another stream and XOR-masks each byte on write and on read, so passing the same key
 * through the same offsets restores the data. Flushing, length, position and seeking are forwarded
 * to the wrapped stream. Each byte's mask depends only on the mixed key and that byte's offset, so
 * reads after a seek still decode correctly.
 */
using System;
using System.IO;

internal sealed class XorStream : ByteStreamBase
{
    private readonly int _key;

    private readonly Stream _inner;

    public XorStream(Stream inner, int key)
    {
        _inner = inner;
        // The supplied key is mixed with a fixed constant, so readers and writers must pass the
        // same key.
        _key = key ^ -559030707;
    }

    public Stream GetInnerStream() => _inner;

    public override bool CanRead => GetInnerStream().CanRead;

    public override bool CanSeek => GetInnerStream().CanSeek;

    public override bool CanWrite => GetInnerStream().CanWrite;

    public override void Flush()
    {
        GetInnerStream().Flush();
    }

    public override long Length => GetInnerStream().Length;

    public override long Position { get => GetInnerStream().Position; set => GetInnerStream().Position = value; }

    private byte XorByte(byte a, uint e)
    {
        // Only the low byte of key XOR offset survives the cast, so the mask pattern repeats every
        // 256 bytes; offsets 0x05 and 0x105 get the same mask.
        byte c = (byte)(_key ^ (int)e);
        return (byte)(a ^ c);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        // Captured before writing so each byte is masked with the offset it will occupy. The
        // caller's buffer is left untouched.
        var position = (uint)Position;
        var bufferToWrite = new byte[count];
        for (uint i = 0; i < count; i++)
        {
            bufferToWrite[i] = XorByte(buffer[i + offset], position + i);
        }

        GetInnerStream().Write(bufferToWrite, 0, count);
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        // Captured before the inner read moves the position; position++ then gives each returned
        // byte its own offset.
        var position = (uint)Position;
        var readedBytes = GetInnerStream().Read(buffer, offset, count);
        var end = offset + readedBytes;
        for (int i = offset; i < end; i++)
        {
            buffer[i] = XorByte(buffer[i], position++);
        }

        return readedBytes;
    }

    /// <summary>
    /// Maps 0, 1 and 2 to Begin, Current and End; any other value throws ArgumentException.
    /// </summary>
    public override long Seek2(long offset, int origin)
    {
        SeekOrigin o;
        switch (origin)
        {
            case 0:
                o = SeekOrigin.Begin;
                break;
            case 1:
                o = SeekOrigin.Current;
                break;
            case 2:
                o = SeekOrigin.End;
                break;
            default:
                throw new ArgumentException();
        }

        return GetInnerStream().Seek(offset, o);
    }

    public override void SetPosition(long value)
    {
        GetInnerStream().SetLength(value);
    }
}
