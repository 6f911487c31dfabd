using System;
using System.ComponentModel;
using SourceGrid;

/// <summary>
/// Base class of the grid selections. It is attached to one grid, keeps the focused cell,
/// widens a selected range over the spanned cells it touches and redraws the grid when the
/// selection changes; subclasses decide how the selected cells are stored.
/// </summary>
public abstract class SelectionBase
{
    private GridCell m_grid;
    private Position m_focus = Position.Empty;

    protected SelectionBase()
    {
    }

    /// <summary>
    /// Attaches the selection to a grid; a selection serves one grid at a time.
    /// </summary>
    public virtual void Attach(GridCell cell)
    {
        if (m_grid != null)
            throw new InvalidOperationException("Selection already attached to a grid.");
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
    /// Deselects every cell; unless keepFocus is set the focused cell is forgotten too.
    /// </summary>
    public void ResetSelection(bool keepFocus)
    {
        ClearSelection();
        if (!keepFocus)
            SetFocus(Position.Empty);
    }

    /// <summary>
    /// The cell that has the focus, Position.Empty if none.
    /// </summary>
    public Position GetFocus()
    {
        return m_focus;
    }

    /// <summary>
    /// Moves the focus and redraws the cell that loses it and the one that gets it.
    /// </summary>
    public void SetFocus(Position position)
    {
        Position old = m_focus;
        m_focus = position;
        if (m_grid != null && old != position)
        {
            if (old != Position.Empty)
                m_grid.InvalidateCell(old);
            if (position != Position.Empty)
                m_grid.InvalidateCell(position);
        }
    }

    /// <summary>
    /// Before a cell is edited it gets the focus and becomes the selection, unless the edit is
    /// already cancelled.
    /// </summary>
    public void OnCellStartingEdit(GridCellContext context, CancelEventArgs e)
    {
        if (e.Cancel)
            return;
        if (!IsPositionSelected(context.position))
        {
            ResetSelection(true);
            SetPositionSelected(context.position, true);
        }
        SetFocus(context.position);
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
