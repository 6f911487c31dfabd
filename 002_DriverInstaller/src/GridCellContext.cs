using System;
using System.Drawing;
using SourceGrid;

/// <summary>
/// Contains the informations about a cell of a grid.
/// </summary>
public struct GridCellContext
{
    /// <summary>
    /// Static empty value
    /// </summary>
    public static readonly GridCellContext Empty;

    /// <summary>
    /// Init
    /// </summary>
    static GridCellContext()
    {
        // Empty has a null grid, a null cell and Position.Empty. IsEmpty compares against exactly
        // this combination.
        Empty = new GridCellContext(null, Position.Empty, null);
    }

    /// <summary>
    /// Cell position
    /// </summary>
    public Position position;
    public Cell2 cell;
    public GridCell grid;

    public GridCellContext(GridCell grid, Position cellPosition, Cell2 cell)
    {
        position = cellPosition;
        this.cell = cell;
        this.grid = grid;
    }

    public GridCellContext(GridCell grid, Position cellPosition)
    {
        position = cellPosition;
        this.grid = grid;
        // The grid must not be null here, because the cell is looked up from the grid at this
        // position.
        cell = this.grid.GetCell(position);
    }

    public Size MeasureSize(Size availableSizeForPrinting)
    {
        // A context without a cell measures as Size.Empty, even when it has no grid.
        if (cell == null)
            return Size.Empty;
        if (grid == null)
            throw new AutoScrollNotSupportedException("Cell not in a valid grid.");

        Size cellsize = cell.GetView().GetPrintingSize(this, availableSizeForPrinting);

        Range range = grid.GetCellRange(position);

        // A spanned cell's size is split evenly across its columns and rows, rounding up. A width
        // of 101 over a span of 2 gives 51.
        cellsize.Width = (int)Math.Ceiling((float)cellsize.Width / (float)range.ColumnSpan);
        cellsize.Height = (int)Math.Ceiling((float)cellsize.Height / (float)range.RowSpan);

        return cellsize;
    }

    public void BeginEdit()
    {
        if (cell == null)
            throw new AutoScrollNotSupportedException("Cell null for cell position " + position.ToString());
        if (grid == null)
            throw new AutoScrollNotSupportedException("Cell not in a valid grid.");

        // A missing editor or disabled editing returns silently instead of throwing.
        if (this.cell.GetEditor() == null)
            return;
        if (this.cell.GetEditor().EnableEdit == false)
            return;

        // Returning here when already editing keeps the start events from being raised twice for
        // the same cell.
        if (IsEditing())
            return;
        if (grid.GetController().CanEnterEdit(position, true) == false)
            return;

        // Starting-edit handlers can set Cancel to block the edit. Started-edit is raised only
        // after the editor's BeginEdit has run.
        System.ComponentModel.CancelEventArgs cancel = new System.ComponentModel.CancelEventArgs();
        grid.GetSelection().OnCellStartingEdit(this, cancel);
        if (cancel.Cancel == false)
        {
            this.cell.GetEditor().StartEditing(this);
            grid.GetSelection().OnCellStartedEdit(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// End editing the cell.
    /// </summary>
    /// <returns></returns>
    public bool EndEdit(bool cancelEditing)
    {
        if (cell == null)
            return true;
        if (grid == null)
            return true;
        if (this.cell.GetEditor() != null && this.cell.GetEditor().IsEditing)
        {
            // The context comes from the editor rather than from this struct, so the ended-edit
            // event names the position that was actually being edited.
            GridCellContext editContext = this.cell.GetEditor().EditCellContext;
            bool endOk = this.cell.GetEditor().EndEditing(cancelEditing);

            // Ended-edit is raised only when the editor's EndEdit returns true.
            if (endOk)
                grid.GetSelection().OnCellEndedEdit(editContext, EventArgs.Empty);

            return endOk;
        }
        return true;
    }

    /// <summary>
    /// Checks if cell is in edit mode
    /// </summary>
    /// <returns></returns>
    public bool IsEditing()
    {
        if (cell == null)
            return false;
        if (grid == null)
            return false;
        // One cell object, and therefore one editor, can serve many positions; ArrayGrid uses a
        // single data cell for every data position. The editor's context must therefore match this
        // exact context.
        return (this.cell.GetEditor() != null && this.cell.GetEditor().IsEditing && this.cell.GetEditor().EditCellContext == this);
    }

    /// <summary>
    /// Checks if the cell can be drawn.
    /// </summary>
    /// <returns></returns>
    public bool IsDrawable()
    {
        // A cell is drawable unless its editor is editing this cell and does not allow drawing
        // under the edit control.
        return cell != null && (cell.GetEditor() == null || cell.GetEditor().EnableCellDrawOnEdit || !IsEditing());
    }

    /// <summary>
    /// Raise a redraw of the cell
    /// </summary>
    public void Focus()
    {
        if (cell == null)
            return;
        if (grid == null)
            return;
        // Only invalidates the cell so it is redrawn; input focus is not moved.
        this.grid.InvalidateCell(position);
    }

    /// <summary>
    /// The value converted to string based on the actual Editor
    /// </summary>
    /// <returns></returns>
    public string GetDisplayText()
    {
        if (cell == null)
            return null;

        // Exceptions from the value model or the editor's conversion become display text, so a
        // single bad value does not stop drawing.
        try
        {
            object val = this.cell.GetModel().GetValueModel().GetValue(this);
            if (this.cell.GetEditor() == null)
            {
                if (val == null)
                    return string.Empty;
                else
                    return val.ToString();
            }
            else
                return this.cell.GetEditor().FormatValue(val);
        }
        catch (Exception ex)
        {
            return "[ERROR: " + ex.Message;
        }
    }

    /// <summary>
    /// The value
    /// </summary>
    /// <returns></returns>
    public object GetValue()
    {
        // The cell must not be null, because nothing here checks for it.
        return this.cell.GetModel().GetValueModel().GetValue(this);
    }

    /// <summary>
    /// Sets the value
    /// </summary>
    /// <param name="val"></param>
    public void SetValue(object val)
    {
        this.cell.GetModel().GetValueModel().SetValue(this, val);
    }

    /// <summary>
    /// Return the range of this position
    /// </summary>
    /// <returns></returns>
    public Range GetRange()
    {
        // The grid must not be null.
        return grid.GetCellRange(position);
    }

    /// <summary>
    /// Checks if cell is equal to the empty struct
    /// </summary>
    /// <returns></returns>
    public bool IsEmpty()
    {
        return SameAs(Empty);
    }

    #region SameAs & GetHashCode

    /// <summary>
    /// Return a hash code based on the Position hash code
    /// </summary>
    /// <returns>The hash code</returns>
    public override int GetHashCode()
    {
        // The hash uses only the position. Contexts with the same position in different grids
        // share a hash but are not equal.
        return position.GetHashCode();
    }

    /// <summary>
    /// Same as the operator ==
    /// </summary>
    /// <param name="obj">an object</param>
    /// <returns>Bool value if the object</returns>
    public bool SameAs(GridCellContext obj)
    {
        // Cell and grid are compared by reference, not by value.
        return position == obj.position && cell == obj.cell && grid == obj.grid;
    }

    /// <summary>
    /// Determines whether the specified System.Object is equal to the current System.Object.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
        // obj must be a boxed GridCellContext. Any other type throws InvalidCastException, and
        // null throws as well.
        return SameAs((GridCellContext)obj);
    }

    /// <summary>
    /// Compare the GridCellContext objects using grid control, cell reference and position
    /// </summary>
    /// <param name="obj">an object to compare</param>
    /// <param name="obj2">a secound object to compare</param>
    /// <returns></returns>
    public static bool operator ==(GridCellContext obj, GridCellContext obj2)
    {
        return obj.SameAs(obj2);
    }

    /// <summary>
    /// Compare the GridCellContext objects using grid control, cell reference and position
    /// </summary>
    /// <param name="obj">an object to compare</param>
    /// <param name="obj2">a secound object to compare</param>
    /// <returns></returns>
    public static bool operator !=(GridCellContext obj, GridCellContext obj2)
    {
        return !obj.SameAs(obj2);
    }
    #endregion

    #region ToString
    /// <summary>
    /// Return the cell position
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return position.ToString();
    }
    #endregion
}
