using System;

/// <summary>
/// Wraps a native-sized unsigned integer under the type tag 20.
/// </summary>
internal sealed class UIntPtrValue : ValueBase
{
    private nuint pointerValue;

    public UIntPtrValue()
        : base(20)
    {
    }

    public nuint Value()
    {
        return pointerValue;
    }

    public void Value(nuint value)
    {
        pointerValue = value;
    }

    /// <summary>
    /// Copies both the value and the state read through lqq, so the clone matches the original.
    /// </summary>
    public override ValueBase Clone()
    {
        UIntPtrValue copy = new UIntPtrValue();
        copy.Value(pointerValue);
        copy.fef(lqq());
        return copy;
    }

    public override object __n310eacb7cfed30388e9efe0e()
    {
        return Value();
    }

    public override void __n310eacb7cfed30388e9efe0e(object value)
    {
        Value((nuint)value);
    }

    /// <summary>
    /// Converts from another wrapper chosen by its type tag. The casts are unchecked, so negative
    /// or fractional sources wrap or truncate. Unknown tags throw ArgumentOutOfRangeException.
    /// </summary>
    public override ValueBase __n310eacb7cfed30388e9efe0e(ValueBase other)
    {
        // The other wrapper's lqq state is copied before the value is converted.
        fef(other.lqq());
        switch (other.fef())
        {
            case 20:
                Value(((UIntPtrValue)other).Value());
                break;
            case 12:
                Value((nuint)((ByteValue2)other).GetByte());
                break;
            case 1:
                Value((nuint)((ByteValue)other).idc());
                break;
            case 16:
                Value((nuint)((UInt16Value)other).GetValue());
                break;
            case 3:
                Value((nuint)((BooleanValue)other).iek());
                break;
            case 13:
                Value((nuint)((LongValue)other).GetValue());
                break;
            case 14:
                Value((nuint)((UInt64Holder)other).GetValue());
                break;
            case 7:
                Value((nuint)((ObjectValue)other).Payload());
                break;
            case 22:
                Value((nuint)((FloatVariant)other).GetFloat());
                break;
            case 19:
                Value(new UIntPtr(Convert.ToUInt64(((EnumVariant)other).han())));
                break;
            case 8:
                Value((nuint)((DoubleValue)other).Value());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}
