/*
 * Wraps a reflected MethodBase as a ValueBase of kind 21. It supports assignment from another
 * value of that kind, shallow cloning and lookup of the method's native entry point.
 */
using System;
using System.Reflection;

internal sealed class MethodReference : ValueBase {
	private MethodBase method;

	public MethodReference()
		: base(21) {
	}

	public MethodBase GetMethod() {
		return method;
	}

	public void SetMethod(MethodBase value) {
		method = value;
	}

	public IntPtr GetPointer() {
		// Requires a method to be set; with none, this throws NullReferenceException.
		return GetMethod().MethodHandle.GetFunctionPointer();
	}

	public override object BoxedValue {
		get {
			return GetMethod();
		}
		set {
			SetMethod((MethodBase)value);
		}
	}

	public override ValueBase AssignFrom(ValueBase other) {
		SetFlags(other.GetFlags());
		if (other.GetKind() != 21) {
			throw new ArgumentOutOfRangeException();
		}

		SetMethod(((MethodReference)other).GetMethod());
		return this;
	}

	public override ValueBase Clone() {
		MethodReference copy = new MethodReference();
		// Shallow copy: the clone shares the same MethodBase object.
		copy.SetMethod(method);
		copy.SetFlags(GetFlags());
		return copy;
	}
}
