/*
 * Encrypts a byte range in place with an XXTEA-style block cipher. The range is read as
 * little-endian 32-bit words and the key as up to four words. The words go through repeated mixing
 * cycles and are then written back over the same bytes.
 */
using System;

internal static class XxteaCipher {
	public static void EncryptBytes(byte[] data, int offset, int length, byte[] key) {
		if (data.Length == 0 || data.Length == 0) {
			return;
		}

		// The range must fit in the array, consist of whole 32-bit words and hold at least two
		// words, because each word is mixed with its neighbours. For example, 8 bytes pass, while
		// 6 or 10 throw.
		if (offset + length > data.Length || length % 4 != 0 || length < 8) {
			throw new ArgumentException(CallerCheck.anw(1061129047));
		}

		if (key == null || key.Length > 16) {
			throw new ArgumentNullException(CallerCheck.anw(1061129052));
		}

		uint[] v = new uint[length / 4];
		ToUInt32Array(data, offset, length, v, 0);
		// A key shorter than 16 bytes fills only the leading words, and the rest stay zero.
		uint[] keyWords = new uint[4];
		ToUInt32Array(key, 0, key.Length, keyWords, 0);
		Encrypt(v, keyWords);
		ToByteArray(v, 0, v.Length, data, offset);
	}

	private static uint Mix(uint sum, uint y, uint z, int index, uint e, uint[] key) {
		// Each update depends on both neighbours, the running sum and one key word chosen by the
		// word index and bits 2-3 of the sum. A change in any word therefore spreads across the
		// block over the cycles.
		return (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (key[index & 3 ^ e] ^ z);
	}

	private static void Encrypt(uint[] values, uint[] key) {
		int last = values.Length - 1;
		if (last < 1) {
			return;
		}

		uint sum;
		uint z = values[last];
		sum = 0u;
		// Smaller blocks get more cycles: 2 words give 6 + 52 / 2 = 32 cycles, and 3 words give 6
		// + 17 = 23.
		uint rounds = (uint)(6 + 52 / (last + 1));
		uint y;
		while (0 < rounds--) {
			sum += 2654435769u;
			uint e = (sum >> 2) & 3;
			int i;
			for (i = 0; i < last; i++) {
				y = values[i + 1];
				ref uint reference = ref values[i];
				uint result;
				reference = result = reference + Mix(sum, y, z, i, e, key);
				z = result;
			}

			// Here i equals last, so the final word uses values[0] as its right neighbour, closing
			// the block into a ring.
			y = values[0];
			ref uint reference2 = ref values[last];
			uint result2;
			reference2 = result2 = reference2 + Mix(sum, y, z, i, e, key);
			z = result2;
		}
	}

	private static uint[] ToUInt32Array(byte[] source, int offset, int length, uint[] target, int targetOffset) {
		if (offset + length > source.Length) {
			throw new ArgumentException();
		}

		int count = length / 4;
		if (targetOffset + count > target.Length) {
			throw new ArgumentException();
		}

		for (int i = offset; i < offset + length; i += 4) {
			// Little-endian: bytes 01 02 03 04 become 0x04030201.
			target[targetOffset + (i - offset) / 4] = (uint)(source[i] | (source[i + 1] << 8) | (source[i + 2] << 16) | (source[i + 3] << 24));
		}

		return target;
	}

	private static void ToByteArray(uint[] source, int offset, int length, byte[] target, int targetOffset) {
		if (offset + length > source.Length) {
			throw new ArgumentException();
		}

		int count = length * 4;
		if (targetOffset + count > target.Length) {
			throw new ArgumentException();
		}

		for (int i = targetOffset; i < targetOffset + count; i += 4) {
			uint word = source[(i - targetOffset) / 4 + offset];
			target[i] = (byte)word;
			target[i + 1] = (byte)(word >> 8);
			target[i + 2] = (byte)(word >> 16);
			target[i + 3] = (byte)(word >> 24);
		}
	}
}
