using System;

/// <summary>
/// Value holder for Enum under the kind code 19.
/// </summary>
internal sealed class EnumVariant : ValueBase
{
    private Enum value;

    public EnumVariant()
        : base(19)
    {
    }

    public Enum GetValue()
    {
        return value;
    }

    public override object BoxedValue
    {
        get => value;
        set => this.value = (Enum)value;
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        SetFlags(source.GetFlags());
        BoxedValue = source.BoxedValue;
        return this;
    }

    public override ValueBase Clone()
    {
        EnumVariant copy = new EnumVariant();
        copy.value = value;
        copy.SetFlags(GetFlags());
        return copy;
    }
}
