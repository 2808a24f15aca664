/*
 * Stores a bool under kind code 15 and fills it from other ValueBase kinds. AssignFrom picks a
 * cast by the source's kind code, and Convert.ToBoolean turns any nonzero number into true.
 */
using System;

internal sealed class BooleanValue2 : ValueBase
{
	private bool _value;

	public BooleanValue2() : base(15)
	{
	}

	public bool Value
	{
		get => _value;
		set => _value = value;
	}

	public override object BoxedValue
	{
		get => Value;
		// Convert.ToBoolean maps null to false, parses strings such as "True", and throws for a
		// value it cannot convert.
		set => Value = Convert.ToBoolean(value);
	}

	public override ValueBase AssignFrom(ValueBase source)
	{
		// Flags are copied before the switch, so an unsupported kind throws after this instance
		// already carries the source's flags.
		this.SetFlags(source.GetFlags());
		switch (source.GetKind())
		{
			case 15:
				Value = ((BooleanValue2)source).Value;
				break;
			case 1:
				Value = Convert.ToBoolean(((ByteValue)source).Value());
				break;
			case 13:
				Value = Convert.ToBoolean(((LongValue)source).GetValue());
				break;
			case 26:
				Value = Convert.ToBoolean(((ShortValue)source).Value());
				break;
			case 3:
				Value = Convert.ToBoolean(((BooleanValue)source).Value());
				break;
			case 14:
				Value = Convert.ToBoolean(((UInt64Holder)source).GetValue());
				break;
			case 16:
				Value = Convert.ToBoolean(((UInt16Value)source).GetValue());
				break;
			case 0:
				// Convert.ToBoolean has no pointer overload, so pointer kinds are compared against
				// zero instead.
				Value = ((IntPtrVariant)source).GetHandle() != IntPtr.Zero;
				break;
			case 20:
				Value = ((UIntPtrValue)source).Value() != UIntPtr.Zero;
				break;
			case 7:
				Value = Convert.ToBoolean(((ObjectValue)source).Payload);
				break;
			case 17:
				Value = Convert.ToBoolean(((SByteValue)source).GetValue());
				break;
			case 12:
				Value = Convert.ToBoolean(((ByteValue2)source).GetByte());
				break;
			case 19:
				Value = Convert.ToBoolean((object)((EnumVariant)source).GetValue());
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override ValueBase Clone()
	{
		var copy = new BooleanValue2();
		copy.Value = _value;
		copy.SetFlags(GetFlags());
		return copy;
	}
}
