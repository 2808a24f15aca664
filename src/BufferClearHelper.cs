using System;

internal static class BufferClearHelper
{
	private static volatile int zero;

	private static volatile int sink;

	public static void ReadVolatile(ref byte value)
	{
		value = (byte)zero;
		sink = value;
	}

	public static void ReadVolatile(ref int value)
	{
		value = zero;
		sink = value;
	}

	public static void ReadVolatile(ref long value)
	{
		value = zero;
		sink = (int)value;
	}

	public static void ReadVolatile(ref char value)
	{
		value = (char)zero;
		sink = value;
	}

	public static void ClearRange(Array array, int index, int length)
	{
		Array.Clear(array, index, length);
	}

	public static void ClearArray(Array array)
	{
		ClearRange(array, 0, array.GetLength(0));
	}
}
