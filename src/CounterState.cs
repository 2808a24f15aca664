/// <summary>
/// Holds one integer, zero until set, with no locking.
/// </summary>
sealed class CounterState
{
    int _value;

    public int GetValue() => _value;

    public void SetValue(int value) => _value = value;
}
