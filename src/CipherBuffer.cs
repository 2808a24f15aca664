using System;
using System.Numerics;

/// <summary>
/// Unsigned big integer of the RSA helpers (modulus, exponent and the blocks they turn).
/// </summary>
internal sealed class CipherBuffer
{
    private readonly BigInteger value;

    private CipherBuffer(BigInteger value)
    {
        this.value = value;
    }

    public CipherBuffer(int sign, byte[] magnitude)
        : this(sign, magnitude, 0, magnitude.Length)
    {
    }

    public CipherBuffer(int sign, byte[] buffer, int offset, int length)
    {
        BigInteger magnitude = new BigInteger(new ReadOnlySpan<byte>(buffer, offset, length), true, true);
        value = sign < 0 ? -magnitude : (sign == 0 ? BigInteger.Zero : magnitude);
    }

    public static CipherBuffer FromValue(ulong value)
    {
        return new CipherBuffer(new BigInteger(value));
    }

    public int GetBitLength()
    {
        return (int)value.GetBitLength();
    }

    /// <summary>
    /// Number of bytes of the unsigned big-endian form.
    /// </summary>
    public int GetByteLength()
    {
        return (GetBitLength() + 7) / 8;
    }

    /// <summary>
    /// Writes the unsigned big-endian form at offset and returns the number of bytes written.
    /// </summary>
    public int WriteBytes(byte[] destination, int offset)
    {
        int count = GetByteLength();
        value.TryWriteBytes(new Span<byte>(destination, offset, count), out int written, true, true);
        return written;
    }

    /// <summary>
    /// This value raised to exponent, modulo modulus.
    /// </summary>
    public CipherBuffer ModPow(CipherBuffer exponent, CipherBuffer modulus)
    {
        return new CipherBuffer(BigInteger.ModPow(value, exponent.value, modulus.value));
    }
}
