/// <summary>
/// Value holder for nint under the kind code 0.
/// </summary>
internal sealed class IntPtrVariant : ValueBase
{
    private nint value;

    public IntPtrVariant()
        : base(0)
    {
    }

    public nint GetHandle()
    {
        return value;
    }

    public override object BoxedValue
    {
        get => value;
        set => this.value = (nint)value;
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        SetFlags(source.GetFlags());
        BoxedValue = source.BoxedValue;
        return this;
    }

    public override ValueBase Clone()
    {
        IntPtrVariant copy = new IntPtrVariant();
        copy.value = value;
        copy.SetFlags(GetFlags());
        return copy;
    }
}
