/*
 * Wraps a native unsigned integer as a ValueBase, passing 20 to its base, the same number
 * AssignFrom matches for this type. Clone and AssignFrom both carry over the GetFlags state along
 * with the value. AssignFrom picks a conversion by the other wrapper's kind number and casts that
 * source's value to nuint.
 */
using System;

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
    /// Copies both the value and the state read through GetFlags, so the clone matches the original.
    /// </summary>
    public override ValueBase Clone()
    {
        UIntPtrValue copy = new UIntPtrValue();
        copy.Value(pointerValue);
        copy.SetFlags(GetFlags());
        return copy;
    }

    public override object BoxedValue
    {
        get
        {
            return Value();
        }
        set
        {
            // Unboxing cast: the object must already hold a boxed nuint, otherwise it throws
            // InvalidCastException.
            Value((nuint)value);
        }
    }

    public override ValueBase AssignFrom(ValueBase other)
    {
        // The other wrapper's GetFlags state is copied before the value is converted.
        SetFlags(other.GetFlags());
        switch (other.GetKind())
        {
            case 20:
                Value(((UIntPtrValue)other).Value());
                break;
            case 12:
                Value((nuint)((ByteValue2)other).GetByte());
                break;
            case 1:
                Value((nuint)((ByteValue)other).Value());
                break;
            case 16:
                Value((nuint)((UInt16Value)other).GetValue());
                break;
            case 3:
                Value((nuint)((BooleanValue)other).Value());
                break;
            case 13:
                Value((nuint)((LongValue)other).GetValue());
                break;
            case 14:
                Value((nuint)((UInt64Holder)other).GetValue());
                break;
            case 7:
                Value((nuint)((ObjectValue)other).Payload);
                break;
            case 22:
                Value((nuint)((FloatVariant)other).GetFloat());
                break;
            case 19:
                // Enum values go through Convert.ToUInt64, which throws OverflowException for a
                // negative value instead of wrapping.
                Value(new UIntPtr(Convert.ToUInt64(((EnumVariant)other).GetValue())));
                break;
            case 8:
                Value((nuint)((DoubleValue)other).Value());
                break;
            default:
                // Kinds without a case are rejected; because the flags were set first, this
                // wrapper keeps the other's flags even when this throws.
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}
