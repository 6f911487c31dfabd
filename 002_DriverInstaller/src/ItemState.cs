using System;

/// <summary>
/// Data of a cell value change: the value before and the value after the change.
/// </summary>
public sealed class ItemState : EventArgs
{
    private object m_oldValue;
    private object m_newValue;

    public ItemState(object oldValue, object newValue)
    {
        m_oldValue = oldValue;
        m_newValue = newValue;
    }

    /// <summary>
    /// The new value, which the cell stores once the change notification has run.
    /// </summary>
    public object GetNewValue()
    {
        return m_newValue;
    }
}
