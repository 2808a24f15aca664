using System;

internal sealed partial class PasswordKeyDeriver
{
    /// <summary>
    /// One PBKDF2 block: U1 = MAC(salt || blockIndex), Un = MAC(Un-1), output = U1 xor ... xor Uc.
    /// </summary>
    private void ComputeBlock(byte[] salt, int iterations, byte[] blockIndex, byte[] output, int offset)
    {
        this.hashProvider.BlockUpdate(salt, 0, salt.Length);
        this.hashProvider.BlockUpdate(blockIndex, 0, blockIndex.Length);
        this.hashProvider.DoFinal(this.blockBuffer, 0);
        Buffer.BlockCopy(this.blockBuffer, 0, output, offset, this.blockBuffer.Length);
        for (int i = 1; i < iterations; i++)
        {
            this.hashProvider.BlockUpdate(this.blockBuffer, 0, this.blockBuffer.Length);
            this.hashProvider.DoFinal(this.blockBuffer, 0);
            for (int j = 0; j < this.blockBuffer.Length; j++)
            {
                output[offset + j] ^= this.blockBuffer[j];
            }
        }
    }
}
