using System;
using System.Runtime.CompilerServices;

internal sealed class ArrayElementSlot : ValueNode
{
    public ArrayElementSlot() : base(24)
    {
        this.m_array = null;
        this.m_index = 0L;
    }

    public Array Elements()
    {
        return this.m_array;
    }

    public void Elements(Array value)
    {
        this.m_array = value;
    }

    public long Index()
    {
        return this.m_index;
    }

    public void Index(long value)
    {
        this.m_index = value;
    }

    [SpecialName]
    public override object GetValue2()
    {
        return this.m_array.GetValue(this.m_index);
    }

    [SpecialName]
    public override void SetValue2(object newVal)
    {
        this.m_array.SetValue(newVal, this.m_index);
    }

    public override ValueBase AssignFrom(ValueBase v)
    {
        this.SetFlags(v.GetFlags());
        bool flag = v.GetKind() == 24;
        if (flag)
        {
            ArrayElementSlot other = (ArrayElementSlot)v;
            this.Elements(other.Elements());
            this.Index(other.Index());
            this.ValueType(other.ValueType());
        }
        else{
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override ValueBase Clone()
    {
        ArrayElementSlot copy = new ArrayElementSlot();
        copy.Elements(this.m_array);
        copy.Index(this.m_index);
        copy.ValueType(this.ValueType());
        copy.SetFlags(this.GetFlags());

        return copy;
    }

    public override bool IsEqualTo(ValueNode v)
    {
        ArrayElementSlot other = (ArrayElementSlot)v;
        return this.Index() == other.Index() && this.Elements() == other.Elements();
    }

    private Array m_array;

    private long m_index;
}
