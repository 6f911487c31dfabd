using System;
using System.ComponentModel;
using SourceGrid;

/// <summary>
/// Base class of the grid selections. It is attached to one grid, widens a selected range over
/// the spanned cells it touches and redraws the grid when the selection changes; subclasses
/// decide how the selected cells are stored.
/// </summary>
public abstract class SelectionBase
{
    private GridCell m_grid;

    protected SelectionBase()
    {
    }

    /// <summary>
    /// Attaches the selection to a grid; a selection serves one grid at a time.
    /// </summary>
    public virtual void Attach(GridCell cell)
    {
        m_grid = cell;
    }

    public virtual void Detach()
    {
        m_grid = null;
    }

    public GridCell GetGrid()
    {
        return m_grid;
    }

    public abstract bool IsRowSelected(int row);
    public abstract void SetRowSelected(int row, bool value);
    public abstract bool IsColumnSelected(int column);
    public abstract void SetColumnSelected(int column, bool value);
    public abstract bool IsPositionSelected(Position position);
    public abstract void SetPositionSelected(Position position, bool value);
    public abstract bool IsRangeSelected(Range range);
    public abstract void SetRangeSelected(Range range, bool value);
    protected abstract void ClearSelection();
    public abstract bool HasSelection();
    public abstract RangeRegion GetSelectedRegion();
    public abstract bool ContainsRange(Range range);

    /// <summary>
    /// Deselects every cell.
    /// </summary>
    public void ResetSelection()
    {
        ClearSelection();
    }

    /// <summary>
    /// Before a cell is edited it becomes the focused cell of the grid and, unless it is
    /// selected already, the selection; an edit that is already cancelled changes nothing.
    /// </summary>
    public void OnCellStartingEdit(GridCellContext context, CancelEventArgs e)
    {
        if (e.Cancel || m_grid == null)
            return;
        m_grid.SelectPosition(context.position, IsPositionSelected(context.position));
    }

    /// <summary>
    /// Once the editor runs, the cell is redrawn without its selection colour under the editor.
    /// </summary>
    public void OnCellStartedEdit(GridCellContext context, EventArgs e)
    {
        if (m_grid != null)
            m_grid.InvalidateCell(context.position);
    }

    /// <summary>
    /// After editing, the edited cell is redrawn with its new value.
    /// </summary>
    public void OnCellEndedEdit(GridCellContext context, EventArgs e)
    {
        if (m_grid != null)
            m_grid.InvalidateCell(context.position);
    }

    /// <summary>
    /// Called when the selected region changed: redraws the grid.
    /// </summary>
    protected void OnSelectionChanged(RangeChangedArgs e)
    {
        if (m_grid != null)
            m_grid.Invalidate();
    }

    /// <summary>
    /// Widens the range until it covers every spanned cell that it touches, repeating because a
    /// widened range can touch further spanned cells.
    /// </summary>
    protected Range RecursiveRange(Range range)
    {
        if (m_grid == null || range.IsEmpty())
            return range;
        bool grown = true;
        while (grown)
        {
            grown = false;
            Range current = range;
            for (int row = current.Start.Row; row <= current.End.Row; row++)
            {
                for (int column = current.Start.Column; column <= current.End.Column; column++)
                {
                    // Only the border cells can reach outside the range.
                    if (row != current.Start.Row && row != current.End.Row && column != current.Start.Column && column != current.End.Column)
                        continue;
                    Range cellRange = m_grid.GetCellRange(new Position(row, column));
                    if (cellRange.IsEmpty() || range.Contains(cellRange))
                        continue;
                    range = Range.Union(range, cellRange);
                    grown = true;
                }
            }
        }
        return range;
    }
}
