/*
 * Holds a reference to another ValueBase as a value of kind 2. AssignFrom accepts only another
 * kind-2 wrapper, and Clone copies the flags while sharing the same wrapped object.
 */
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

	public override ValueBase AssignFrom(ValueBase other) {
		SetFlags(other.GetFlags());
		if (other.GetKind() != 2) {
			throw new ArgumentOutOfRangeException();
		}

		SetWrapped(((ValueWrapper)other).GetWrapped());
		return this;
	}

	public override ValueBase Clone() {
		ValueWrapper copy = new ValueWrapper();
		copy.SetWrapped(GetWrapped());
		copy.SetFlags(GetFlags());
		return copy;
	}
}
