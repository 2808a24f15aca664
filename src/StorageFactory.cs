/*
 * Hands out a byte stream, preferring a SecureCharBuffer that passes a short self-test and falling
 * back to a ByteBuffer. Create returns the fallback when the buffer fails the test or its setup
 * throws a non-fatal exception.
 */
using System;
using System.Threading;

internal static class StorageFactory {

    public static IByteStream Create() {
        return CreateSecure() ?? new ByteBuffer();
    }

    private static IByteStream CreateSecure() {
        try {
            var buffer = new SecureCharBuffer();
            if (!Verify(buffer)) {
                buffer.Dispose();
                return null;
            }
            return buffer;
        } catch (Exception ex) when (!IsFatal(ex)) {
            return null;
        }
    }

    private static bool IsFatal(Exception ex) {
        return ex is ThreadAbortException || ex is ThreadInterruptedException;
    }

    /// <summary>
    /// Writes three sample bytes, checks that the length is 3 and that each byte reads back
    /// unchanged, then clears and expects length 0.
    /// </summary>
    private static bool Verify(IByteStream stream) {
        byte[] sample = new byte[] { 0, 130, 255 };
        for (int i = 0; i < sample.Length; i++) {
            byte value = sample[i];
            stream.ExchangeByte(i, ref value);
        }
        if (stream.GetLength() != sample.Length) {
            return false;
        }
        for (int i = 0; i < sample.Length; i++) {
            byte value;
            stream.ReadByte(i, out value);
            if (value != sample[i]) {
                return false;
            }
        }
        stream.Clear();
        if (stream.GetLength() != 0) {
            return false;
        }
        return true;
    }
}
