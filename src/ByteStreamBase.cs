using System;

internal abstract partial class ByteStreamBase : IDisposable
{
	public abstract bool CanSeek();
	public abstract void SetLength2(long value);
	public abstract long Seek2(long offset, int origin);
	public abstract void SetPosition(long value);

	protected ByteStreamBase() { }

	public virtual void ReleaseResources()
	{
		ReleaseResources(true);
		GC.SuppressFinalize(this);
	}

	public void Dispose()
	{
		ReleaseResources();
	}

	protected virtual void ReleaseResources(bool disposing) { }

	/// <summary>
	/// Returns -1 at end of stream, otherwise the byte as 0 to 255.
	/// </summary>
	public virtual int ReadByte()
	{
		byte[] buffer = new byte[1];
		if (Read(buffer, 0, 1) == 0)
			return -1;
		return buffer[0];
	}

	public virtual void WriteByte(byte value)
	{
		byte[] buffer = new byte[1];
		buffer[0] = value;
		Write(buffer, 0, 1);
	}
}
