using System;

/// <summary>
/// Handler of the change of a range region (RangeRegion.Changed).
/// </summary>
public delegate void RangeHandler(object sender, RangeChangedArgs e);

/// <summary>
/// Handler of a scroll of a ScrollHostPanel.
/// </summary>
public delegate void ScrollChangedHandler(object sender, ScrollOffset e);

/// <summary>
/// A scroll position that changed: the new and the old value.
/// </summary>
public class ScrollOffset : EventArgs
{
    private int newValue;
    private int oldValue;

    public ScrollOffset(int newValue, int oldValue)
    {
        this.newValue = newValue;
        this.oldValue = oldValue;
    }

    public int GetNewValue()
    {
        return newValue;
    }

    public int GetOldValue()
    {
        return oldValue;
    }
}

/// <summary>
/// Something that holds ranges and hands out a copy of them.
/// </summary>
public interface IRangeProvider
{
    SourceGrid.Range[] GetRanges();
}

/// <summary>
/// A list that can be sorted by a property of its elements.
/// </summary>
public interface ISortableList
{
    bool AllowSorting { get; set; }

    void SortBy(string propertyName, bool ascending);
}

/// <summary>
/// Listener a selection registers on its grid: when the cells of a range that the selection
/// touches change (they are replaced or go away), that range leaves the selection.
/// </summary>
public sealed class RangeListener : ListenerBase
{
    private SelectionBase owner;

    public RangeListener(SelectionBase owner)
    {
        this.owner = owner;
    }

    public override bool AcceptsRange(SourceGrid.Range range)
    {
        return owner.ContainsRange(range);
    }

    public override void ProcessEvent(CellEventArgs e)
    {
        owner.SetRangeSelected(e.Range(), false);
    }
}
