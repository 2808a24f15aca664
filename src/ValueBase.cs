/// <summary>
/// Base of the interpreter's value holders: the kind code given by each holder (matching
/// TypeHelper's type codes) and a second state value that Clone and AssignFrom copy unchanged.
/// </summary>
internal abstract class ValueBase
{
    private readonly int kind;

    private int flags;

    protected ValueBase(int kind)
    {
        this.kind = kind;
    }

    public int GetKind()
    {
        return kind;
    }

    public int GetFlags()
    {
        return flags;
    }

    public void SetFlags(int value)
    {
        flags = value;
    }

    public abstract object BoxedValue { get; set; }

    public abstract ValueBase AssignFrom(ValueBase source);

    public abstract ValueBase Clone();
}
