using System;
using System.Linq;
using System.Security.Cryptography;

/// <summary>
/// Runs its stage algorithms one after the other (in reverse order to decrypt). The key is the
/// stage keys one after the other; the IV is that of the first stage.
/// </summary>
internal sealed class CascadeCipher : SymmetricAlgorithm
{
    private readonly SymmetricAlgorithm[] stages;

    public CascadeCipher(SymmetricAlgorithm[] stages)
    {
        this.stages = stages;
    }

    public int GetFirstBlockSize()
    {
        return stages[0].BlockSize;
    }

    public override int KeySize
    {
        get { return stages.Sum(stage => stage.KeySize); }
    }

    public override byte[] Key
    {
        get { return stages.SelectMany(stage => stage.Key).ToArray(); }
        set
        {
            int offset = 0;
            foreach (SymmetricAlgorithm stage in stages)
            {
                byte[] part = new byte[stage.KeySize / 8];
                Buffer.BlockCopy(value, offset, part, 0, part.Length);
                stage.Key = part;
                offset += part.Length;
            }
        }
    }

    public override byte[] IV
    {
        get { return stages[0].IV; }
        set { stages[0].IV = value; }
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
    {
        return new ChainTransform(stages.Select(stage => stage.CreateEncryptor()).ToArray());
    }

    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
    {
        return new ChainTransform(stages.Reverse().Select(stage => stage.CreateDecryptor()).ToArray());
    }

    public override void GenerateIV()
    {
        stages[0].GenerateIV();
    }

    public override void GenerateKey()
    {
        foreach (SymmetricAlgorithm stage in stages)
        {
            stage.GenerateKey();
        }
    }

    private sealed class ChainTransform : ICryptoTransform
    {
        private readonly ICryptoTransform[] parts;

        public ChainTransform(ICryptoTransform[] parts)
        {
            this.parts = parts;
        }

        public int InputBlockSize => parts[0].InputBlockSize;

        public int OutputBlockSize => parts[parts.Length - 1].OutputBlockSize;

        public bool CanTransformMultipleBlocks => false;

        public bool CanReuseTransform => false;

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            throw new NotSupportedException();
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] data = new byte[inputCount];
            Buffer.BlockCopy(inputBuffer, inputOffset, data, 0, inputCount);
            foreach (ICryptoTransform part in parts)
            {
                data = part.TransformFinalBlock(data, 0, data.Length);
            }
            return data;
        }

        public void Dispose()
        {
            foreach (ICryptoTransform part in parts)
            {
                part.Dispose();
            }
        }
    }
}
