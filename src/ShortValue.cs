/*
 * Holds a 16-bit signed value of kind 26 and converts other numeric values and wrappers into it.
 */
using System;

internal sealed class ShortValue : ValueBase
{
	private short shortValue;

	public ShortValue()
		: base(26)
	{
	}

	public short Value()
	{
		return shortValue;
	}

	public void Value(short a)
	{
		shortValue = a;
	}

	public override object BoxedValue
	{
		get
		{
			return Value();
		}
		set
		{
			// Integer sources are narrowed by casts, which keep only the low 16 bits when
			// unchecked, so 70000 becomes 4464. Floating sources lose their fraction. Anything
			// else goes through Convert.ToInt16, which throws OverflowException when the value is
			// out of range.
			object a = value;
			if (a is int)
			{
				Value((short)(int)a);
				return;
			}

			if (a is long)
			{
				Value((short)(long)a);
				return;
			}

			if (a is ushort)
			{
				Value((short)(ushort)a);
				return;
			}

			if (a is uint)
			{
				Value((short)(uint)a);
				return;
			}

			if (a is ulong)
			{
				Value((short)(ulong)a);
				return;
			}

			if (a is float)
			{
				Value((short)(float)a);
				return;
			}

			if (a is double)
			{
				Value((short)(double)a);
				return;
			}

			Value(Convert.ToInt16(a));
		}
	}

	public override ValueBase Clone()
	{
		ShortValue a = new ShortValue();
		a.Value(shortValue);
		a.SetFlags(GetFlags());
		return a;
	}

	public override ValueBase AssignFrom(ValueBase a)
	{
		// Flags are taken from the source before its value.
		SetFlags(a.GetFlags());
		switch (a.GetKind())
		{
			case 15:
				// A boolean becomes 0 or 1 through Convert.ToByte.
				Value((short)Convert.ToByte(((BooleanValue2)a).Value));
				break;
			case 12:
				Value((short)((ByteValue2)a).GetByte());
				break;
			case 17:
				Value((short)((SByteValue)a).GetValue());
				break;
			case 26:
				Value(((ShortValue)a).Value());
				break;
			case 1:
				Value((short)((ByteValue)a).Value());
				break;
			case 13:
				Value((short)((LongValue)a).GetValue());
				break;
			case 19:
				Value(Convert.ToInt16(((EnumVariant)a).GetValue()));
				break;
			case 16:
				Value((short)((UInt16Value)a).GetValue());
				break;
			case 3:
				Value((short)((BooleanValue)a).Value());
				break;
			case 14:
				Value((short)((UInt64Holder)a).GetValue());
				break;
			case 8:
				Value((short)((DoubleValue)a).Value());
				break;
			case 22:
				Value((short)((FloatVariant)a).GetFloat());
				break;
			case 0:
				Value((short)(int)((IntPtrVariant)a).GetHandle());
				break;
			case 7:
				Value(Convert.ToInt16(((ObjectValue)a).Payload));
				break;
			default:
				// Kinds without a branch here cannot be converted and throw.
				throw new ArgumentOutOfRangeException();
		}

		return this;
	}
}
