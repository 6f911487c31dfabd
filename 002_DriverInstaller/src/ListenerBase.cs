using System;

/// <summary>
/// Base class of the objects that process the cell events of a range.
/// </summary>
public abstract class ListenerBase
{
    /// <summary>
    /// Only subclasses can be created. Each one decides through AcceptsRange which ranges it
    /// handles before ProcessEvent is called.
    /// </summary>
    protected ListenerBase()
    {
    }

    /// <summary>
    /// Returns true if the range is handled by this listener.
    /// </summary>
    /// <param name="range"></param>
    /// <returns></returns>
    public abstract bool AcceptsRange(SourceGrid.Range range);

    /// <summary>
    /// Process the event of a cell.
    /// </summary>
    /// <param name="e"></param>
    public abstract void ProcessEvent(CellEventArgs e);
}
