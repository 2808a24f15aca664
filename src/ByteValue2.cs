using System;

/// <summary>
/// Value holder for byte under the kind code 12.
/// </summary>
internal sealed class ByteValue2 : ValueBase
{
    private byte value;

    public ByteValue2()
        : base(12)
    {
    }

    public byte GetByte()
    {
        return value;
    }

    public override object BoxedValue
    {
        get => value;
        set => this.value = Convert.ToByte(value);
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        SetFlags(source.GetFlags());
        BoxedValue = source.BoxedValue;
        return this;
    }

    public override ValueBase Clone()
    {
        ByteValue2 copy = new ByteValue2();
        copy.value = value;
        copy.SetFlags(GetFlags());
        return copy;
    }
}
