using System;

/// <summary>
/// Value holder for float under the kind code 22.
/// </summary>
internal sealed class FloatVariant : ValueBase
{
    private float value;

    public FloatVariant()
        : base(22)
    {
    }

    public float GetFloat()
    {
        return value;
    }

    public override object BoxedValue
    {
        get => value;
        set => this.value = Convert.ToSingle(value);
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        SetFlags(source.GetFlags());
        BoxedValue = source.BoxedValue;
        return this;
    }

    public override ValueBase Clone()
    {
        FloatVariant copy = new FloatVariant();
        copy.value = value;
        copy.SetFlags(GetFlags());
        return copy;
    }
}
