// Stand-in for the obfuscator's resource stream chain: TransformStream (block decryption through a
// PaddedReader), KeyedStream (block cache) and ProviderCache (the cache they share). The real ones turn
// the encrypted interpreter resource into its plain form; these decode nothing and hand their input on
// unchanged.
using System.IO;

internal sealed class ProviderCache
{
}

internal class PassThroughStream : Stream
{
    private readonly Stream inner;

    protected PassThroughStream(Stream inner)
    {
        this.inner = inner;
    }

    public override bool CanRead => inner.CanRead;

    public override bool CanSeek => inner.CanSeek;

    public override bool CanWrite => false;

    public override long Length => inner.Length;

    public override long Position
    {
        get => inner.Position;
        set => inner.Position = value;
    }

    public override void Flush()
    {
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        return inner.Read(buffer, offset, count);
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        return inner.Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        throw new System.NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        throw new System.NotSupportedException();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            inner.Dispose();
        }
        base.Dispose(disposing);
    }
}

internal sealed class TransformStream : PassThroughStream
{
    public TransformStream(Stream source, PaddedReader reader)
        : base(source)
    {
    }
}

internal sealed class KeyedStream : PassThroughStream
{
    public KeyedStream(Stream source, ThemeMetrics metrics, ProviderCache cache, bool leaveOpen)
        : base(source)
    {
    }
}
