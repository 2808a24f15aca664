using System;

/// <summary>
/// Value holder for sbyte under the kind code 17.
/// </summary>
internal sealed class SByteValue : ValueBase
{
    private sbyte value;

    public SByteValue()
        : base(17)
    {
    }

    public sbyte GetValue()
    {
        return value;
    }

    public override object BoxedValue
    {
        get => value;
        set => this.value = Convert.ToSByte(value);
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        SetFlags(source.GetFlags());
        BoxedValue = source.BoxedValue;
        return this;
    }

    public override ValueBase Clone()
    {
        SByteValue copy = new SByteValue();
        copy.value = value;
        copy.SetFlags(GetFlags());
        return copy;
    }
}
