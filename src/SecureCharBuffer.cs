/*
 * Keeps a growable sequence of bytes inside a SecureString, storing one char per byte as the byte
 * plus one, so a zero byte is held as char 1. A read copies the string to unmanaged memory that is
 * zeroed when freed, and keeps it only long enough to fetch one UTF-16 unit. A write grows the
 * string as needed.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal sealed class SecureCharBuffer : IByteStream, IDisposable
{
	private SecureString storage = new SecureString();

	public SecureCharBuffer()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetLength()
	{
		return storage.Length;
	}

	public IByteStream CreateEmpty()
	{
		return new SecureCharBuffer();
	}

	public void ReadByte(int index, out byte value)
	{
		if (index < 0 || index >= GetLength())
		{
			throw new ArgumentOutOfRangeException();
		}
		IntPtr intPtr = IntPtr.Zero;
		char c = '\0';
		try
		{
			intPtr = Marshal.SecureStringToGlobalAllocUnicode(storage);
			// Each char takes two bytes in the unmanaged Unicode copy, so the offset is index * 2.
			c = (char)Marshal.ReadInt16(intPtr, index * 2);
			value = Decode(c, index);
		}
		finally
		{
			BufferClearHelper.ReadVolatile(ref c);
			if (intPtr != IntPtr.Zero)
			{
				Marshal.ZeroFreeGlobalAllocUnicode(intPtr);
			}
		}
	}

	public void ExchangeByte(int index, ref byte value)
	{
		// Writes in place when index is below the length, appends when index equals the length,
		// and pads any gap with encoded zeros. For example, length 2 and index 4 append
		// Encode(0,2), Encode(0,3) and then the value, leaving length 5.
		for (int i = storage.Length; ; i++)
		{
			if (i > index)
			{
				storage.SetAt(index, Encode(value, index));
				break;
			}
			else
			{
				if (i == index)
				{
					storage.AppendChar(Encode(value, i));
					break;
				}
				storage.AppendChar(Encode((byte)0, i));
			}
		}
	}

	private static char Encode(byte value, int index)
	{
		// Bytes 0 to 255 map to chars 1 to 256, and Decode reverses this; the index argument is
		// not used.
		return (char)(value + 1);
	}

	private static byte Decode(char value, int index)
	{
		return (byte)(value - 1);
	}

	public void Clear()
	{
		storage.Clear();
	}

	public void Dispose()
	{
		storage.Dispose();
		storage = null;
	}
}
