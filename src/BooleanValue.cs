using System;

internal sealed class BooleanValue : ValueBase
{
    private uint value;

    /// <summary>
    /// Kind code 3 identifies this holder, which stores a uint.
    /// </summary>
    public BooleanValue()
        : base(3)
    {
    }

    public uint Value()
    {
        return value;
    }

    public void Value(uint newValue)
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
            // Same dispatch as in ByteValue, but it lands in a uint. Negative sources wrap in an
            // unchecked context, e.g. -1 becomes 4294967295.
            Value((value is short) ? ((uint)(short)value) : ((value is int) ? ((uint)(int)value) : ((value is long) ? ((uint)(long)value) : ((value is ulong) ? ((uint)(ulong)value) : ((value is float) ? ((uint)(float)value) : ((value is double) ? ((uint)(double)value) : Convert.ToUInt32(value)))))));
        }
    }

    public override ValueBase Clone()
    {
        BooleanValue copy = new BooleanValue();
        copy.Value(value);
        copy.SetFlags(GetFlags());
        return copy;
    }

    public override ValueBase AssignFrom(ValueBase source)
    {
        this.SetFlags(source.GetFlags());
        switch (source.GetKind())
        {
            case 15:
                Value(Convert.ToByte(((BooleanValue2)source).Value));
                break;
            case 12:
                Value((uint)((ByteValue2)source).GetByte());
                break;
            case 26:
                Value((uint)((ShortValue)source).Value());
                break;
            case 1:
                Value((uint)((ByteValue)source).Value());
                break;
            case 17:
                Value((uint)((SByteValue)source).GetValue());
                break;
            case 16:
                Value((uint)((UInt16Value)source).GetValue());
                break;
            case 3:
                Value(((BooleanValue)source).Value());
                break;
            case 13:
                Value((uint)((LongValue)source).GetValue());
                break;
            case 14:
                Value((uint)((UInt64Holder)source).GetValue());
                break;
            case 19:
                Value(Convert.ToUInt32(((EnumVariant)source).GetValue()));
                break;
            case 7:
                Value(Convert.ToUInt32(((ObjectValue)source).Payload));
                break;
            // The handle is narrowed to int first, so only its low 32 bits reach the uint.
            case 0:
                Value((uint)(int)((IntPtrVariant)source).GetHandle());
                break;
            case 20:
                Value((uint)((UIntPtrValue)source).Value());
                break;
            case 22:
                Value((uint)((FloatVariant)source).GetFloat());
                break;
            case 8:
                Value((uint)((DoubleValue)source).Value());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}
