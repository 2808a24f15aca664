/*
 * Strips encryption padding laid out as in PKCS#1 v1.5 from blocks that a wrapped
 * FallbackTransform decrypts, so callers receive only the message bytes. The constructor rejects a
 * transform set for encryption, so the class only decrypts. Each block is decrypted into one
 * reusable buffer, and only the bytes after the zero separator are copied out.
 */
using System;

internal sealed class PaddedReader : ICryptoOperations, IDisposable
{
	private FallbackTransform cipher;

	private byte[] blockBuffer;

	private readonly int inputBlockSize;

	private readonly int outputBlockSize;

	public PaddedReader(FallbackTransform transform)
	{
		if (transform == null)
		{
			throw new ArgumentNullException();
		}
		if (transform.IsForEncryption())
		{
			throw new NotSupportedException();
		}
		cipher = transform;
		blockBuffer = new byte[transform.NextIndex()];
		inputBlockSize = ComputeInputBlockSize();
		outputBlockSize = ComputeOutputBlockSize();
	}

	private int ComputeInputBlockSize()
	{
		return cipher.GetInputBlockSize();
	}

	private int ComputeOutputBlockSize()
	{
		// Output capacity is the decrypted block length minus 10, the smallest header that
		// DecodeBlock accepts; for example, a length of 128 gives 118.
		return cipher.NextIndex() - 10;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetInputBlockSize()
	{
		return inputBlockSize;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int NextIndex()
	{
		return outputBlockSize;
	}

	public int ProcessBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, System.Security.Cryptography.RandomNumberGenerator random)
	{
		return DecodeBlock(input, inputOffset, length, output, outputOffset, random);
	}

	private int DecodeBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, System.Security.Cryptography.RandomNumberGenerator random)
	{
		int start;
		byte[] block;
		int blockSize = cipher.NextIndex();
		block = blockBuffer;
		cipher.ProcessBlock(input, inputOffset, length, block, 0, random);
		byte blockType = block[0];
		int count;
		// Both checks are computed before the single test below. If FindSeparator returns -1,
		// start becomes 0, which also fails the test.
		bool badType = !(blockType == 2);
		start = FindSeparator(blockType, block, 0, blockSize);
		start++;
		if (badType | (start < 10))
		{
			throw new InvalidOperationException("Block Type");
		}
		// For example, a 128-byte block whose first zero is at index 12 gives start 13, and 115
		// bytes are copied.
		count = blockSize - start;
		Buffer.BlockCopy(block, start, output, outputOffset, count);
		return count;
	}

	private static int FindSeparator(byte blockType, byte[] block, int offset, int length)
	{
		// The scan starts after the type byte at index 0 and stops at the first zero.
		for (int index = offset + 1; index != offset + length; index++)
		{
			if (block[index] == 0)
			{
				return index;
			}
		}
		return -1;
	}

	public void Dispose()
	{
		if (cipher != null)
		{
			cipher.Dispose();
			cipher = null;
		}
	}
}
