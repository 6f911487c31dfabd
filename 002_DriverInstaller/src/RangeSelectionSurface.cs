using SourceGrid;

/// <summary>
/// A selection that keeps the selected cells as a region of ranges.
/// </summary>
public sealed class RangeSelectionSurface : SelectionBase
{
    private RangeListener m_listener;
    private SourceGrid.RangeRegion m_rangeRegion = new RangeRegion();

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="RangeSelectionSurface"/> class.
    /// </summary>
    public RangeSelectionSurface()
    {
        // Every change to the region is passed on as a selection change event.
        m_rangeRegion.Changed += new RangeHandler(OnRegionChanged);
    }
    #endregion

    public override void Attach(GridCell cell)
    {
        // The listener is registered on the grid only after the base attaches, because GetGrid
        // needs the cell from Attach; Detach removes it before the base lets go of the grid.
        base.Attach(cell);
        m_listener = new RangeListener(this);
        GetGrid().GetRangeListeners().Add(m_listener);
    }

    public override void Detach()
    {
        GetGrid().GetRangeListeners().Remove(m_listener);
        base.Detach();
    }

    /// <summary>
    /// Check whether the selection contains a row.
    /// </summary>
    public override bool IsRowSelected(int row)
    {
        return m_rangeRegion.ContainsRow(row);
    }

    /// <summary>
    /// Set a row as selected or not selected.
    /// </summary>
    public override void SetRowSelected(int row, bool value)
    {
        SourceGrid.Range range = GetGrid().GetRows().GetRange(row);
        SetRangeSelected(range, value);
    }

    /// <summary>
    /// Check whether the selection contains a column.
    /// </summary>
    public override bool IsColumnSelected(int column)
    {
        return m_rangeRegion.ContainsColumn(column);
    }

    /// <summary>
    /// Set a column as selected or not selected.
    /// </summary>
    public override void SetColumnSelected(int column, bool value)
    {
        SourceGrid.Range range = GetGrid().GetColumns().GetRange(column);
        SetRangeSelected(range, value);
    }

    /// <summary>
    /// Check whether the selection contains a cell.
    /// </summary>
    public override bool IsPositionSelected(Position position)
    {
        return m_rangeRegion.Contains(position);
    }

    /// <summary>
    /// Set a cell as selected or not selected.
    /// </summary>
    public override void SetPositionSelected(Position position, bool value)
    {
        SetRangeSelected(GetGrid().PositionToRange(position), value);
    }

    /// <summary>
    /// Check whether the selection contains a range.
    /// </summary>
    public override bool IsRangeSelected(SourceGrid.Range range)
    {
        return m_rangeRegion.Contains(range);
    }

    /// <summary>
    /// Set a range as selected or not selected.
    /// </summary>
    public override void SetRangeSelected(SourceGrid.Range range, bool value)
    {
        // Ranges are normalized by the grid before being stored, so regions compare and merge in
        // one form.
        SourceGrid.Range newrange = GetGrid().NormalizeRange(range);
        if (value)
        {
            // Selecting and deselecting both widen the range through RecursiveRange.
            m_rangeRegion.Union(RecursiveRange(newrange));
            return;
        }

        m_rangeRegion.Remove(RecursiveRange(newrange));
    }

    protected override void ClearSelection()
    {
        m_rangeRegion.Clear();
    }

    public override bool HasSelection()
    {
        return m_rangeRegion.IsNotEmpty();
    }

    /// <summary>
    /// Return a copy of the selected region.
    /// </summary>
    public override SourceGrid.RangeRegion GetSelectedRegion()
    {
        // A copy is returned so callers cannot change the selection without raising change events.
        return new SourceGrid.RangeRegion(m_rangeRegion);
    }

    public override bool ContainsRange(SourceGrid.Range range)
    {
        // Unlike IsRangeSelected, this is true when the range only partly overlaps the selection.
        return m_rangeRegion.IntersectsWith(range);
    }

    void OnRegionChanged(object sender, RangeChangedArgs e)
    {
        OnSelectionChanged(e);
    }
}
