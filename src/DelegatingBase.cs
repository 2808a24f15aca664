using System;

internal abstract class DelegatingBase : ValueBase
{
    public DelegatingBase(int maxByteLimit) : base(maxByteLimit)
    {
    }

    /// <summary>
    /// Subclasses cannot read or set BoxedValue directly; both accessors throw.
    /// </summary>
    public override object BoxedValue
    {
        get
        {
            throw new InvalidOperationException();
        }
        set
        {
            throw new InvalidOperationException();
        }
    }
}
