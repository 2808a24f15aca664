using System;

internal sealed class ChunkBuffer
{
    public byte[] data;
    public int offset;
    public int length;
    public DateTime createdAt = DateTime.UtcNow.AddTicks(+1);
}
