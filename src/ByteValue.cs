using System;

internal sealed class ByteValue : ValueBase
{
    private int value;

    /// <summary>
    /// Kind code 1 identifies this holder and matches case 1 in AssignFrom.
    /// </summary>
    public ByteValue()
        : base(1)
    {
    }

    public ByteValue(int initial)
        : this()
    {
        value = initial;
    }

    public int Value()
    {
        return value;
    }

    public void Value(int newValue)
    {
        value = newValue;
    }

    public override object BoxedValue
    {
        get
        {
            return Value();
        }
        set
        {
            // A boxed value unboxes only to its exact type, so each numeric type is tested before
            // casting. Float and double truncate toward zero. The wider integer casts keep the low 32
            // bits in an unchecked context. Anything else goes through Convert.ToInt32, which throws
            // on overflow.
            int num = (value is ushort) ? ((ushort)value) : ((value is uint) ? ((int)(uint)value) : ((value is long) ? ((int)(long)value) : ((value is ulong) ? ((int)(ulong)value) : ((value is float) ? ((int)(float)value) : ((value is double) ? ((int)(double)value) : Convert.ToInt32(value))))));
            Value(num);
        }
    }

    public override ValueBase Clone()
    {
        ByteValue copy = new ByteValue();
        copy.Value(value);
        copy.SetFlags(GetFlags());
        return copy;
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        // The tag is copied before the kind check, so an unsupported kind throws after the tag has
        // already changed.
        this.SetFlags(source.GetFlags());
        int num = source.GetKind();
        int items;
        switch (num)
        {
            case 15:
                items = Convert.ToByte(((BooleanValue2)source).Value);
                break;
            case 12:
                items = ((ByteValue2)source).GetByte();
                break;
            case 26:
                items = ((ShortValue)source).Value();
                break;
            case 1:
                items = ((ByteValue)source).Value();
                break;
            case 17:
                items = ((SByteValue)source).GetValue();
                break;
            case 16:
                items = ((UInt16Value)source).GetValue();
                break;
            // Unlike the cast cases, kinds 13, 19 and 7 use Convert.ToInt32 and throw
            // OverflowException when the value is out of range.
            case 13:
                items = Convert.ToInt32(((LongValue)source).GetValue());
                break;
            case 19:
                items = Convert.ToInt32(((EnumVariant)source).GetValue());
                break;
            case 7:
                items = Convert.ToInt32(((ObjectValue)source).Payload);
                break;
            case 0:
                items = (int)((IntPtrVariant)source).GetHandle();
                break;
            case 20:
                items = (int)((UIntPtrValue)source).Value();
                break;
            case 22:
                items = (int)((FloatVariant)source).GetFloat();
                break;
            case 8:
                items = (int)((DoubleValue)source).Value();
                break;
            case 14:
                items = (int)((UInt64Holder)source).GetValue();
                break;
            case 3:
                items = (int)((BooleanValue)source).Value();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        Value(items);
        return this;
    }
}
