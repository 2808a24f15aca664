using System;

/// <summary>
/// Value holder for ulong under the kind code 14.
/// </summary>
internal sealed class UInt64Holder : ValueBase
{
    private ulong value;

    public UInt64Holder()
        : base(14)
    {
    }

    public ulong GetValue()
    {
        return value;
    }

    public override object BoxedValue
    {
        get => value;
        set => this.value = Convert.ToUInt64(value);
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        SetFlags(source.GetFlags());
        BoxedValue = source.BoxedValue;
        return this;
    }

    public override ValueBase Clone()
    {
        UInt64Holder copy = new UInt64Holder();
        copy.value = value;
        copy.SetFlags(GetFlags());
        return copy;
    }
}
