/*
 * Wraps one double as a ValueBase of kind code 8, the same code AssignFrom matches for another
 * DoubleValue. Clone and AssignFrom carry the GetFlags state along with the number, and AssignFrom
 * converts every other supported kind by casting its stored value to double.
 */
using System;
using System.Diagnostics.CodeAnalysis;

internal sealed class DoubleValue : ValueBase
{
	private double storedValue;

	public DoubleValue()
		: base(8)
	{
	}

	public double Value()
	{
		return storedValue;
	}

	public void Value(double value)
	{
		storedValue = value;
	}

	public override object BoxedValue
	{
		get
		{
			return Value();
		}
		set
		{
			Value(Convert.ToDouble(value));
		}
	}

	public override ValueBase Clone()
	{
		DoubleValue copy = new DoubleValue();
		copy.Value(storedValue);
		// The copy also takes over the extra state from GetFlags, not just the number.
		copy.SetFlags(GetFlags());
		return copy;
	}

	public override ValueBase AssignFrom(ValueBase t)
	{
		// Flags are replaced before the kind is checked, so an unsupported kind throws with this
		// instance's flags already changed.
		SetFlags(t.GetFlags());
		switch (t.GetKind())
		{
		case 8:
			Value(((DoubleValue)t).Value());
			break;
		case 22:
			Value((double)((FloatVariant)t).GetFloat());
			break;
		case 12:
			Value((double)((ByteValue2)t).GetByte());
			break;
		case 26:
			Value((double)((ShortValue)t).Value());
			break;
		// Booleans map through Value() to a number.
		case 1:
			Value((double)((ByteValue)t).Value());
			break;
		case 13:
			Value((double)((LongValue)t).GetValue());
			break;
		case 17:
			Value((double)((SByteValue)t).GetValue());
			break;
		case 16:
			Value((double)((UInt16Value)t).GetValue());
			break;
		case 3:
			Value((double)((BooleanValue)t).Value());
			break;
		case 14:
			Value((double)((UInt64Holder)t).GetValue());
			break;
		case 7:
			Value((double)((ObjectValue)t).Payload);
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
