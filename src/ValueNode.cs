/*
 * Abstract node that passes its kind to DelegatingBase, stores a settable Type, and leaves untyped
 * get, set and equality to subclasses.
 */
using System;

internal abstract class ValueNode : DelegatingBase
{
    private Type valueType;

    public ValueNode(int kind)
        : base(kind)
    {

    }

    public Type ValueType()
    {
        return valueType;
    }

    public void ValueType(Type value)
    {
        valueType = value;
    }

    public abstract object GetValue2();

    public abstract void SetValue2(object value);

    public abstract bool IsEqualTo(ValueNode other);
}
