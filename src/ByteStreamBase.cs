/*
 * A base Stream that forwards Seek to Seek2 with the origin as an int and SetLength to
 * SetPosition, and builds single-byte reads and writes on array Read and Write.
 */
using System;
using System.IO;

internal abstract partial class ByteStreamBase : Stream
{
	public abstract long Seek2(long offset, int origin);
	public abstract void SetPosition(long value);

	public override long Seek(long offset, SeekOrigin origin) => Seek2(offset, (int)origin);

	public override void SetLength(long value) => SetPosition(value);

	protected ByteStreamBase() { }

	public virtual void ReleaseResources()
	{
		// Both this method and Dispose reach the same ReleaseResources(bool) hook that subclasses
		// override.
		ReleaseResources(true);
		GC.SuppressFinalize(this);
	}

	protected override void Dispose(bool disposing)
	{
		ReleaseResources(disposing);
		base.Dispose(disposing);
	}

	protected virtual void ReleaseResources(bool disposing) { }

	public override int ReadByte()
	{
		byte[] buffer = new byte[1];
		if (Read(buffer, 0, 1) == 0)
			return -1;
		return buffer[0];
	}

	public override void WriteByte(byte value)
	{
		byte[] buffer = new byte[1];
		buffer[0] = value;
		Write(buffer, 0, 1);
	}
}
