using System;
using System.IO;

internal static class EncryptedStreamFactory
{
	private static readonly CipherBuffer publicExponent = CipherBuffer.FromValue(65537uL);

	private static readonly ProviderCache providerCache = new ProviderCache();

	public static Stream CreateDecryptingStream(Stream source, byte[] keyPrefix, string keySuffix)
	{
		byte[] array = Convert.FromBase64String(keySuffix);
		byte[] array2 = new byte[keyPrefix.Length + array.Length];
		Buffer.BlockCopy(keyPrefix, 0, array2, 0, keyPrefix.Length);
		Buffer.BlockCopy(array, 0, array2, keyPrefix.Length, array.Length);
		CipherBuffer key = new CipherBuffer(1, array2);
		EndpointPair transform = new EndpointPair(false, key, publicExponent);
		PaddedReader reader = new PaddedReader(new FallbackTransform(false, transform, false));
		ThemeMetrics metrics = new ThemeMetrics();
		metrics.SetWidthLimit(reader.NextIndex());
		ThemeMetrics iv = metrics;
		return new KeyedStream(new TransformStream(source, reader), iv, providerCache, false);
	}
}
