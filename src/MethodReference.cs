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
		return GetMethod().MethodHandle.GetFunctionPointer();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object __n310eacb7cfed30388e9efe0e() {
		return GetMethod();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void __n310eacb7cfed30388e9efe0e(object value) {
		SetMethod((MethodBase)value);
	}

	public override ValueBase __n310eacb7cfed30388e9efe0e(ValueBase other) {
		fef(other.lqq());
		if (other.fef() != 21) {
			throw new ArgumentOutOfRangeException();
		}

		SetMethod(((MethodReference)other).GetMethod());
		return this;
	}

	public override ValueBase Clone() {
		MethodReference copy = new MethodReference();
		copy.SetMethod(method);
		copy.fef(lqq());
		return copy;
	}
}
