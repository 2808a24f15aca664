using System;

/// <summary>
/// Value holder for long under the kind code 13.
/// </summary>
internal sealed class LongValue : ValueBase
{
    private long value;

    public LongValue()
        : base(13)
    {
    }

    public long GetValue()
    {
        return value;
    }

    public override object BoxedValue
    {
        get => value;
        set => this.value = Convert.ToInt64(value);
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        SetFlags(source.GetFlags());
        BoxedValue = source.BoxedValue;
        return this;
    }

    public override ValueBase Clone()
    {
        LongValue copy = new LongValue();
        copy.value = value;
        copy.SetFlags(GetFlags());
        return copy;
    }
}
