using System;

/// <summary>
/// Value holder for ushort under the kind code 16.
/// </summary>
internal sealed class UInt16Value : ValueBase
{
    private ushort value;

    public UInt16Value()
        : base(16)
    {
    }

    public ushort GetValue()
    {
        return value;
    }

    public override object BoxedValue
    {
        get => value;
        set => this.value = Convert.ToUInt16(value);
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        SetFlags(source.GetFlags());
        BoxedValue = source.BoxedValue;
        return this;
    }

    public override ValueBase Clone()
    {
        UInt16Value copy = new UInt16Value();
        copy.value = value;
        copy.SetFlags(GetFlags());
        return copy;
    }
}
