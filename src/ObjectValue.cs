/// <summary>
/// Holds any object under kind code 7. AssignFrom takes the source's flags and BoxedValue, and
/// Clone gives the copy the same payload reference.
/// </summary>
internal sealed class ObjectValue : ValueBase
{
	private object _payload;

	public ObjectValue() : base(7)
	{
	}

	public object Payload
	{
		get => _payload;
		set => _payload = value;
	}

	public override object BoxedValue
	{
		get => Payload;
		set => Payload = value;
	}

	public override ValueBase AssignFrom(ValueBase source)
	{
		this.SetFlags(source.GetFlags());
		Payload = source.BoxedValue;
		return this;
	}

	public override ValueBase Clone()
	{
		var copy = new ObjectValue();
		copy.Payload = _payload;
		copy.SetFlags(GetFlags());
		return copy;
	}
}
