/*
 * Event data carrying one JobEventKind that is fixed at construction. The setter is private, so
 * handlers can read the value through GetValue but cannot change it.
 */
using System;

internal sealed class ValueChangedEventArgs : EventArgs
{
    #region Fields

    private JobEventKind _value;

    #endregion Fields

    #region Constructors

    public ValueChangedEventArgs(JobEventKind value)
    {
        SetValue(value);
    }

    #endregion Constructors

    #region Methods

    public JobEventKind GetValue()
    {
        return _value;
    }

    private void SetValue(JobEventKind value)
    {
        _value = value;
    }

    #endregion Methods
}
