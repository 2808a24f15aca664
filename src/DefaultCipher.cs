using System.Security.Cryptography;

/// <summary>
/// The stage algorithm CascadeCipher2 puts in each cascade: AES with its default mode and padding.
/// </summary>
internal sealed class DefaultCipher : SymmetricAlgorithm
{
    private readonly Aes aes = Aes.Create();

    public DefaultCipher()
    {
        LegalKeySizesValue = aes.LegalKeySizes;
        LegalBlockSizesValue = aes.LegalBlockSizes;
        KeySizeValue = aes.KeySize;
        BlockSizeValue = aes.BlockSize;
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        return aes.CreateEncryptor(rgbKey, rgbIV);
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        return aes.CreateDecryptor(rgbKey, rgbIV);
    }

    public override void GenerateIV()
    {
        aes.GenerateIV();
        IVValue = aes.IV;
    }

    public override void GenerateKey()
    {
        aes.GenerateKey();
        KeyValue = aes.Key;
    }
}
