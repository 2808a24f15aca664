using System;
using System.Linq;
using System.Text.Json;
using App.Views;

/// <summary>
/// Computes the start and end byte indices of a segment from the bit length of an
/// endpoint pair, and creates, fills and finishes the matching buffers.
/// </summary>
internal sealed class SegmentLayout
{
	private EndpointPair endpoints;   // Endpoint pair the layout is based on
	private int bitLength;            // Bit length captured at initialization
	private int startIndex;           // Start index (bytes)
	private int endIndex;             // End index (bytes)
	
	public SegmentLayout() { }

	// --------------------------------------------------------------------------------------------------
	//  Public surface
	// --------------------------------------------------------------------------------------------------

	/// <summary>
	/// Resolves and caches both indices for the supplied endpoint pair.
	/// </summary>
	public void Initialize(bool inverted, EndpointPair pair)
	{
		endpoints = pair;
		bitLength = endpoints.GetPrimary().GetBitLength();
		this.SetStartIndex(ComputeStart(bitLength, inverted));
		this.SetEndIndex(ComputeEnd(bitLength, inverted));
	}
	
	/// <summary>
	/// Start index in bytes.
	/// </summary>
	public int StartIndex() { return startIndex; }

	private void SetStartIndex(int value) { startIndex = value; }

	/// <summary>
	/// End index in bytes.
	/// </summary>
	public int EndIndex() { return endIndex; }

	private void SetEndIndex(int value) { endIndex = value; }

	/// <summary>
	/// Converts the bit length into the start index in bytes.
	/// </summary>
	private static int ComputeStart(int bits, bool inverted)
	{
		// Inverted swaps the two formulas. Example with 12 bits: start (12+7)/8 = 2 and end
		// (12-1)/8 = 1; inverted gives start 1 and end 2.
		if (inverted) { return ((bits - 1) / 8); }
		// Rounds up to whole bytes; bits of 0 gives 0 here and 0 from (0-1)/8, since integer
		// division truncates toward zero.
		return ((bits + 7) / 8);
	}
	
	/// <summary>
	/// Converts the bit length into the end index in bytes.
	/// </summary>
	private static int ComputeEnd(int bits, bool inverted)
	{
		if (inverted) { return ((bits + 7) / 8); }
		return ((bits - 1) / 8);
	}
	
	/// <summary>
	/// Creates a buffer over the given range of data.
	/// </summary>
	public CipherBuffer CreateSegment(byte[] data, int offset, int length)
	{
		return new CipherBuffer(1, data, offset, length);
	}

	/// <summary>
	/// Clears the output up to the end index and lets the buffer write its data after it.
	/// </summary>
	public int FillRemainder(CipherBuffer buffer, byte[] output, int offset)
	{
		// Zero fill covers from offset up to EndIndex minus the buffer's reported size; a negative
		// count makes Array.Clear throw.
		int count = ((this.EndIndex() - buffer.GetByteLength()));
		System.Array.Clear(output, offset, count);
		offset += count;
		buffer.WriteBytes(output, offset);

		// Returns the end index, not the number of bytes written.
		return this.EndIndex();
	}

	/// <summary>
	/// Finishes the buffer with the secondary and primary endpoints.
	/// </summary>
	public CipherBuffer Finish(CipherBuffer buffer)
	{
		// Throws if Initialize has not run, because endpoints is still null.
		return buffer.ModPow(endpoints.GetSecondary(), endpoints.GetPrimary());
	}
}
