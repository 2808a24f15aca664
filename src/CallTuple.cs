using System;

/// <summary>
/// Path, method and body of a call sent as one JSON object.
/// </summary>
public sealed class CallTuple<T1, T2, T3> : Tuple<T1, T2, T3>
{
    public CallTuple(T1 item1, T2 item2, T3 item3) : base(item1, item2, item3)
    {
    }
}
