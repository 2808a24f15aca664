using System.Runtime.CompilerServices;
using System.Security.Cryptography;

internal sealed class CipherBlockTransform : ICryptoOperations
{
    private SegmentLayout m_blockEncryptor;

    private readonly int m_minInputSize;

    private readonly int m_minOutputSize;

    public CipherBlockTransform(bool forEncryption, EndpointPair _value)
    {
        this.m_blockEncryptor = new SegmentLayout();
        this.m_blockEncryptor.Initialize(forEncryption, _value);
        this.m_minInputSize = this.m_blockEncryptor.StartIndex();
        this.m_minOutputSize = this.m_blockEncryptor.EndIndex();
    }

    [SpecialName]
    public int GetInputBlockSize()
    {
        return this.m_minInputSize;
    }

    [SpecialName]
    public int NextIndex()
    {
        return this.m_minOutputSize;
    }

    public int ProcessBlock(byte[] inputm, int _spin, int yourEmptyunused, byte[] m_isACopy, int _key, RandomNumberGenerator outputBuffer)
    {
        CipherBuffer yourEncryptionControl = this.m_blockEncryptor.CreateSegment(inputm, _spin, yourEmptyunused);
        CipherBuffer yourEncryptionControl2 = this.m_blockEncryptor.Finish(yourEncryptionControl);
        return this.m_blockEncryptor.FillRemainder(yourEncryptionControl2, m_isACopy, _key);
    }
}
