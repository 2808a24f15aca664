/// <summary>
/// Pairs an int value with a byte tag fixed at construction, and only the value can change
/// afterwards. Equality, the == and != operators, hashing and ToString all look only at the value.
/// Two instances with the same value but different tags therefore compare equal and hash alike.
/// </summary>
internal struct TaggedValue {
	private int value;

	private readonly byte tag;

	public TaggedValue(int value, byte tag)
		: this() {
		SetValue(value);
		this.tag = tag;
	}

	[Marker]
	public int GetValue() {
		return value;
	}

	public void SetValue(int newValue) {
		value = newValue;
	}

	[Marker]
	public byte GetTag() {
		return tag;
	}

	public override bool Equals(object obj) {
		if (obj is TaggedValue other) {
			return ValueEquals(other);
		}

		return false;
	}

	public bool ValueEquals(TaggedValue other) {
		return GetValue() == other.GetValue();
	}

	public static bool operator ==(TaggedValue left, TaggedValue right) {
		return left.ValueEquals(right);
	}

	public static bool operator !=(TaggedValue left, TaggedValue right) {
		return !(left == right);
	}

	public override int GetHashCode() {
		return GetValue().GetHashCode();
	}

	public override string ToString() {
		return GetValue().ToString();
	}
}
