using System;

/// <summary>
/// HMAC-SHA1 over Sha1Hasher, used by PasswordKeyDeriver. GetMacSize() gives the MAC size,
/// SetKey(key) sets the key; the hasher states after the inner and the outer pad are kept and
/// restored for each MAC.
/// </summary>
internal sealed class HashProvider
{
    private readonly Sha1Hasher digest = new Sha1Hasher();

    private Sha1Hasher innerState;

    private Sha1Hasher outerState;

    public int GetMacSize()
    {
        return digest.GetDigestSize();
    }

    public void SetKey(byte[] key)
    {
        int blockSize = digest.GetBlockSize();
        byte[] innerPad = new byte[blockSize];
        digest.Reset();
        if (key.Length > blockSize)
        {
            digest.HashBytes(key, 0, key.Length);
            digest.WriteDigest(innerPad, 0);
        }
        else
        {
            Buffer.BlockCopy(key, 0, innerPad, 0, key.Length);
        }
        byte[] outerPad = (byte[])innerPad.Clone();
        for (int i = 0; i < blockSize; i++)
        {
            innerPad[i] ^= 0x36;
            outerPad[i] ^= 0x5C;
        }
        digest.HashBytes(outerPad, 0, blockSize);
        outerState = digest.Clone();
        digest.Reset();
        digest.HashBytes(innerPad, 0, blockSize);
        innerState = digest.Clone();
    }

    public void BlockUpdate(byte[] input, int offset, int length)
    {
        digest.HashBytes(input, offset, length);
    }

    public int DoFinal(byte[] output, int offset)
    {
        byte[] inner = new byte[digest.GetDigestSize()];
        digest.WriteDigest(inner, 0);
        digest.RestoreFrom(outerState);
        digest.HashBytes(inner, 0, inner.Length);
        int length = digest.WriteDigest(output, offset);
        digest.RestoreFrom(innerState);
        return length;
    }
}
