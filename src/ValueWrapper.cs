using System;

internal sealed class ValueWrapper : DelegatingBase {
	private ValueBase wrapped;

	public ValueWrapper()
		: base(2) {
	}

	public ValueBase GetWrapped() {
		return wrapped;
	}

	public void SetWrapped(ValueBase value) {
		wrapped = value;
	}

	public override ValueBase __n310eacb7cfed30388e9efe0e(ValueBase other) {
		fef(other.lqq());
		if (other.fef() != 2) {
			throw new ArgumentOutOfRangeException();
		}

		SetWrapped(((ValueWrapper)other).GetWrapped());
		return this;
	}

	public override ValueBase Clone() {
		ValueWrapper copy = new ValueWrapper();
		copy.SetWrapped(GetWrapped());
		copy.fef(lqq());
		return copy;
	}
}
