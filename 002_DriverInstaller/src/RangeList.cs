using System;
using System.Collections.Generic;

/// <summary>
/// Manages a list of Range objects.
/// </summary>
public sealed class RangeList : List<SourceGrid.Range>, IRangeProvider
{
    /// <summary>
    /// Initializes a new instance of the RangeList class.
    /// </summary>
    public RangeList()
    {
    }

    /// <summary>
    /// Replace a range with another one
    /// </summary>
    /// <param name="currentRange"></param>
    /// <param name="newRange"></param>
    public void Replace(SourceGrid.Range currentRange, SourceGrid.Range newRange)
    {
        // IndexOf uses the range's equality, so only the first equal range is replaced. A range
        // that is not in the list throws instead of being added.
        int index = IndexOf(currentRange);
        if (index < 0)
        {
            throw new RangeNotFoundException();
        }

        this[index] = newRange;
    }

    /// <summary>
    /// Called when rows are added or removed; the ranges are left unchanged.
    /// </summary>
    /// <param name="rowFrom"></param>
    /// <param name="rows"></param>
    public void ShiftRows(int rowFrom, int rows)
    {
    }

    /// <summary>
    /// Remove a Range from the manager.
    /// </summary>
    /// <param name="region"></param>
    public new void Remove(SourceGrid.Range region)
    {
        // This hides List.Remove. A missing range throws here instead of returning false, but
        // calls made through a List<Range> reference still reach the base method.
        int index = IndexOf(region);

        //Cannot find the range
        if (index < 0)
        {
            throw new RangeNotFoundException();
        }
        RemoveAt(index);
    }

    /// <summary>
    /// Return the first range that contains this position
    /// </summary>
    public SourceGrid.Range? FindRangeAt(SourceGrid.Position position)
    {
        // Ranges are tested in list order, so where they overlap the earliest added one is
        // returned.
        for (int i = 0; i < Count; i++)
        {
            SourceGrid.Range region = this[i];
            if (region.Contains(position))
                return region;
        }

        return null;
    }

    /// <summary>
    /// Return the ranges that intersect with the given range
    /// </summary>
    /// <param name="rg"></param>
    /// <returns></returns>
    public List<SourceGrid.Range> FindOverlapping(SourceGrid.Range rg)
    {
        List<SourceGrid.Range> ranges = new List<SourceGrid.Range>();
        for (int i = 0; i < Count; i++)
        {
            SourceGrid.Range region = this[i];
            if (region.IntersectsWith(rg))
                ranges.Add(region);
        }

        return ranges;
    }

    /// <summary>
    /// Return the first range that matches the given cell position
    /// </summary>
    public SourceGrid.Range? FindRangeByCell(SourceGrid.Position position)
    {
        for (int i = 0; i < Count; i++)
        {
            SourceGrid.Range region = this[i];
            // Matches only a range whose start position equals the given one. FindRangeAt matches
            // any contained position.
            if (region.GetStart() == position)
                return region;
        }

        return null;
    }

    SourceGrid.Range[] IRangeProvider.GetRanges()
    {
        // Returns a snapshot array, so later changes to the list do not affect it.
        return ToArray();
    }
}
