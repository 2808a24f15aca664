using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

/// <summary>
/// Ascii85 decoder.
/// </summary>
static class Ascii85Codec
{
    /// <summary>
    /// Coefficients used to decode a value.
    /// </summary>
    private static readonly uint[] _coeffs = new uint[]
        {
            52200625u,
            614125,
            7225,
            85,
            1
        };

    /// <summary>
    /// Decodes the specified string.
    /// </summary>
    /// <param name="str">Encoded string.</param>
    /// <returns>Decoded byte array.</returns>
    public static byte[] Decode(string str)
    {
        if (str is null)
        {
            throw new Exception();
        }

        int i;
        uint sum;

        // Initial capacity is about four fifths of the input, the decoded size of full
        // five-character groups.
        using (var stm = new MemoryStream(((str.Length * 4) / 5)))
        {
            i = 0;
            sum = 0;
            foreach (char ch in str)
            {
                // 'z' expands to four zero bytes only at a group boundary; inside a group it falls
                // to the range check and throws.
                if (ch == 'z' && i == 0)
                {
                    WriteVal(stm, sum, 0);
                }
                else
                {
                    if (ch < '!' || ch > 'u')
                    {
                        throw new Exception();
                    }
                    checked
                    {
                        // Each character adds digit times a power of 85; checked arithmetic throws
                        // OverflowException for groups above the uint range.
                        sum += (_coeffs[i++] * (uint)(ch - '!'));
                    }
                    if (i == 5)
                    {
                        WriteVal(stm, sum, 0);
                        i = 0;
                        sum = 0;
                    }
                }
            }
            // A single leftover character cannot encode a byte and is rejected.
            if (i == 1)
            {
                throw new Exception();
            }
            else if (i > 1)
            {
                for (int k = i; k < 5; k++)
                {
                    checked
                    {
                        // Missing digits are padded with 'u', the highest digit, so truncation
                        // yields the intended leading bytes; e.g. 3 leftover characters give 2
                        // bytes.
                        sum += (_coeffs[k] * (uint)('u' - '!'));
                    }
                }
                WriteVal(stm, sum, 5 - i);
            }
            return stm.ToArray();
        }
    }

    /// <summary>
    /// Writes the specified value to the specified stream.
    /// </summary>
    /// <param name="stm">Stream.</param>
    /// <param name="value">Decoded value.</param>
    /// <param name="pad">Padding applied to decoded value.</param>
    [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.IO.Stream.WriteByte(System.Byte)")]
    private static void WriteVal(Stream stm, uint value, int pad)
    {
        // Write bytes, most significant first.
        stm.WriteByte((byte)(value >> 24));

        // If padding is 3, we done. 4 and 5 are invalid.
        if (pad == 3)
        {
            // Padding 3 means only 2 characters were given, so just one byte is emitted.
            return;
        }
        stm.WriteByte((byte)(value >> 16));

        // If padding is 2, we done. 3, 4 and 5 are invalid.
        if (pad == 2)
        {
            return;
        }
        stm.WriteByte((byte)(value >> 8));

        // If padding is 1, we done. 2, 3, 4 and 5 are invalid.
        if (pad == 1)
        {
            return;
        }
        stm.WriteByte((byte)value);

        // If padding is 0, done...error in other cases.
    }
}
