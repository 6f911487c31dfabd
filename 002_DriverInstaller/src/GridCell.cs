using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid;

/// <summary>
/// The grid control: a scrollable panel of rows and columns whose cells are asked for by position
/// (GetCell), so one cell object can serve many positions. It draws the cells with their views,
/// passes mouse and keyboard events to the controllers of the cell under the mouse or in focus,
/// keeps the selection, places the editing controls over their cells and tells the range
/// listeners when cells change. The first rows and columns (GetFixedRows, GetFixedColumns) do not
/// scroll. A subclass supplies the cells, the columns (CreateView) and the rows (CreateLayout).
/// </summary>
public abstract class GridCell : ScrollHostPanel
{
    private GridViewBase view;
    private GridLayoutBase layout;
    private int fixedRows;
    private int fixedColumns;
    private bool selectable = true;
    private SelectionBase selection;
    private MouseButtonKind selectionMode = MouseButtonKind.Cell;
    private GridController controller;
    private LinkedControlList linkedControls;
    private List<ListenerBase> rangeListeners = new List<ListenerBase>();
    private ToolTip toolTip = new ToolTip();
    private Position mousePosition = Position.Empty;
    private Position focusPosition = Position.Empty;
    /// <summary>
    /// The cell the mouse was pressed on; releasing the left button on the same cell is a click.
    /// </summary>
    private Position mouseDownPosition = Position.Empty;

    protected GridCell()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        BackColor = SystemColors.Window;
        controller = new GridController(this);
        linkedControls = new LinkedControlList(this);
        // The columns and rows objects are made once, here, so the subclass's field initialisers
        // have run but its constructor body has not.
        view = CreateView();
        layout = CreateLayout();
        selection = new RangeSelectionSurface();
        selection.Attach(this);
    }

    #region Structure

    /// <summary>
    /// Creates the object that describes the columns of the grid.
    /// </summary>
    protected abstract GridViewBase CreateView();

    /// <summary>
    /// Creates the object that describes the rows of the grid.
    /// </summary>
    protected abstract GridLayoutBase CreateLayout();

    /// <summary>
    /// Returns the cell shown at the row and column, or null when there is none.
    /// </summary>
    public abstract Cell2 GetCell(int row, int column);

    public GridViewBase GetCurrentView()
    {
        return view;
    }

    public GridLayoutBase GetCurrentLayout()
    {
        return layout;
    }

    public GridViewBase GetColumns()
    {
        return view;
    }

    public GridLayoutBase GetRows()
    {
        return layout;
    }

    public Cell2 GetCell(Position position)
    {
        if (!IsValidPosition(position))
            return null;
        return GetCell(position.Row, position.Column);
    }

    private bool IsValidPosition(Position position)
    {
        return position.Row >= 0 && position.Column >= 0
            && position.Row < GetRows().GetCount() && position.Column < GetColumns().GetCount();
    }

    public int GetFixedRows()
    {
        return fixedRows;
    }

    public void SetFixedRows(int value)
    {
        fixedRows = Math.Max(0, value);
        UpdateGridLayout();
    }

    public int GetFixedColumns()
    {
        return fixedColumns;
    }

    public void SetFixedColumns(int value)
    {
        fixedColumns = Math.Max(0, value);
        UpdateGridLayout();
    }

    public virtual bool IsSelectable()
    {
        return selectable;
    }

    public virtual void SetSelectable(bool value)
    {
        selectable = value;
    }

    /// <summary>
    /// Works out the scroll bars again from the sizes of the rows and columns and redraws the grid.
    /// Called when rows or columns are added, removed or resized.
    /// </summary>
    internal void UpdateGridLayout()
    {
        if (view == null || layout == null)
            return;
        Size fixedSize = GetFixedSize();
        SetExtents(Math.Max(0, ClientSize.Height - fixedSize.Height), Math.Max(0, ClientSize.Width - fixedSize.Width));
        ArrangeLinkedControls();
        Invalidate();
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        UpdateGridLayout();
    }

    #endregion

    #region Geometry

    private int GetColumnLeft(int column)
    {
        int left = 0;
        for (int i = 0; i < column; i++)
            left += GetColumns().GetWidth(i);
        return left;
    }

    private int GetRowTop(int row)
    {
        int top = 0;
        for (int i = 0; i < row; i++)
            top += GetRows().GetHeight(i);
        return top;
    }

    /// <summary>
    /// Width of the fixed columns and height of the fixed rows.
    /// </summary>
    private Size GetFixedSize()
    {
        return new Size(GetColumnLeft(Math.Min(fixedColumns, GetColumns().GetCount())),
            GetRowTop(Math.Min(fixedRows, GetRows().GetCount())));
    }

    protected override int ComputeVerticalExtent(int availableHeight)
    {
        // The scroll panel may lay out before the constructor has made the rows and columns.
        if (view == null || layout == null)
            return 0;
        // The part of the scrolling rows that does not fit below the fixed rows.
        return GetRowTop(GetRows().GetCount()) - availableHeight;
    }

    protected override int ComputeHorizontalExtent(int availableWidth)
    {
        if (view == null || layout == null)
            return 0;
        return GetColumnLeft(GetColumns().GetCount()) - availableWidth;
    }

    protected override int GetVerticalExtentPadding()
    {
        return 0;
    }

    protected override void RefreshContent()
    {
        ArrangeLinkedControls();
        Invalidate();
    }

    /// <summary>
    /// Area of the range in client coordinates; scrolling cells move with the scroll position,
    /// fixed ones stay.
    /// </summary>
    public Rectangle RangeToRectangle(Range range)
    {
        if (range.IsEmpty())
            return Rectangle.Empty;
        Point scroll = GetScrollPosition();
        Position start = range.GetStart();
        Position end = range.End;

        int left = GetColumnLeft(start.Column);
        int right = GetColumnLeft(end.Column + 1);
        int top = GetRowTop(start.Row);
        int bottom = GetRowTop(end.Row + 1);
        // A range that starts in the fixed cells and goes on into the scrolling ones keeps its
        // start and moves its end.
        if (start.Column >= fixedColumns)
            left -= scroll.X;
        if (end.Column >= fixedColumns)
            right -= scroll.X;
        if (start.Row >= fixedRows)
            top -= scroll.Y;
        if (end.Row >= fixedRows)
            bottom -= scroll.Y;
        return new Rectangle(left, top, right - left, bottom - top);
    }

    /// <summary>
    /// The cell under a point of the client area, Position.Empty outside the cells.
    /// </summary>
    public Position PointToPosition(Point point)
    {
        Rectangle viewport = GetViewportRectangle();
        if (!viewport.Contains(point))
            return Position.Empty;
        Size fixedSize = GetFixedSize();
        Point scroll = GetScrollPosition();
        int x = point.X < fixedSize.Width ? point.X : point.X + scroll.X;
        int y = point.Y < fixedSize.Height ? point.Y : point.Y + scroll.Y;

        int column = FindIndex(x, GetColumns().GetCount(), GetColumns().GetWidth);
        int row = FindIndex(y, GetRows().GetCount(), GetRows().GetHeight);
        if (row < 0 || column < 0)
            return Position.Empty;
        return new Position(row, column);
    }

    private static int FindIndex(int offset, int count, Func<int, int> size)
    {
        int start = 0;
        for (int i = 0; i < count; i++)
        {
            int end = start + size(i);
            if (offset >= start && offset < end)
                return i;
            start = end;
        }
        return -1;
    }

    /// <summary>
    /// The cells from the first one to the last that can be seen now (at the bottom right of the
    /// viewport); rows and columns scrolled out of view above or left of it are in the range too.
    /// </summary>
    public Range DisplayRange
    {
        get
        {
            int rows = GetRows().GetCount();
            int columns = GetColumns().GetCount();
            if (rows == 0 || columns == 0)
                return Range.Empty;
            Rectangle viewport = GetViewportRectangle();
            Position last = PointToPosition(new Point(Math.Max(0, viewport.Right - 1), Math.Max(0, viewport.Bottom - 1)));
            int lastRow = last.Row >= 0 ? last.Row : rows - 1;
            int lastColumn = last.Column >= 0 ? last.Column : columns - 1;
            return new Range(0, 0, lastColumn, lastRow);
        }
    }

    /// <summary>
    /// The range a cell takes: one row and one column.
    /// </summary>
    public Range GetCellRange(Position position)
    {
        return Range.From(position, 1, 1);
    }

    public Range PositionToRange(Position position)
    {
        return GetCellRange(position);
    }

    /// <summary>
    /// The part of the range that lies in the grid; Range.Empty when none does.
    /// </summary>
    public Range NormalizeRange(Range range)
    {
        int rows = GetRows().GetCount();
        int columns = GetColumns().GetCount();
        if (range.IsEmpty() || rows == 0 || columns == 0)
            return Range.Empty;
        return range.Intersect(new Range(0, 0, columns - 1, rows - 1));
    }

    #endregion

    #region Drawing

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        int rows = GetRows().GetCount();
        int columns = GetColumns().GetCount();
        Rectangle viewport = GetViewportRectangle();
        Size fixedSize = GetFixedSize();

        // Scrolling cells first, clipped to the area beside and below the fixed ones; the fixed
        // cells are drawn over them last.
        Rectangle scrolling = Rectangle.FromLTRB(viewport.Left + fixedSize.Width, viewport.Top + fixedSize.Height, viewport.Right, viewport.Bottom);
        PaintCells(e.Graphics, Rectangle.Intersect(scrolling, e.ClipRectangle), fixedRows, rows, fixedColumns, columns);
        PaintCells(e.Graphics, Rectangle.Intersect(Rectangle.FromLTRB(viewport.Left + fixedSize.Width, viewport.Top, viewport.Right, viewport.Top + fixedSize.Height), e.ClipRectangle), 0, Math.Min(fixedRows, rows), fixedColumns, columns);
        PaintCells(e.Graphics, Rectangle.Intersect(Rectangle.FromLTRB(viewport.Left, viewport.Top + fixedSize.Height, viewport.Left + fixedSize.Width, viewport.Bottom), e.ClipRectangle), fixedRows, rows, 0, Math.Min(fixedColumns, columns));
        PaintCells(e.Graphics, Rectangle.Intersect(Rectangle.FromLTRB(viewport.Left, viewport.Top, viewport.Left + fixedSize.Width, viewport.Top + fixedSize.Height), e.ClipRectangle), 0, Math.Min(fixedRows, rows), 0, Math.Min(fixedColumns, columns));
    }

    private void PaintCells(Graphics graphics, Rectangle clip, int firstRow, int endRow, int firstColumn, int endColumn)
    {
        if (clip.Width <= 0 || clip.Height <= 0)
            return;
        Region oldClip = graphics.Clip;
        graphics.SetClip(clip);
        try
        {
            for (int row = firstRow; row < endRow; row++)
            {
                for (int column = firstColumn; column < endColumn; column++)
                {
                    Position position = new Position(row, column);
                    Rectangle area = RangeToRectangle(GetCellRange(position));
                    if (!area.IntersectsWith(clip))
                        continue;
                    Cell2 cell = GetCell(row, column);
                    if (cell == null || cell.GetView() == null)
                        continue;
                    GridCellContext context = new GridCellContext(this, position, cell);
                    if (context.IsDrawable())
                        cell.GetView().DrawCell(context, graphics, area, selection.IsPositionSelected(position));
                    if (Focused && position == focusPosition)
                        ControlPaint.DrawFocusRectangle(graphics, area);
                }
            }
        }
        finally
        {
            graphics.Clip = oldClip;
        }
    }

    /// <summary>
    /// Redraws the cell at the position.
    /// </summary>
    public void InvalidateCell(Position position)
    {
        if (IsValidPosition(position))
            Invalidate(RangeToRectangle(GetCellRange(position)));
    }

    #endregion

    #region Selection

    public SelectionBase GetSelection()
    {
        return selection;
    }

    /// <summary>
    /// Whether a click selects a cell, its whole row or its whole column.
    /// </summary>
    public MouseButtonKind GetSelectionMode()
    {
        return selectionMode;
    }

    /// <summary>
    /// Makes the position the focused cell (the one that gets the keys) and selects it by the
    /// selection mode; with addToSelection the earlier selection stays.
    /// </summary>
    internal void SelectPosition(Position position, bool addToSelection)
    {
        Position old = focusPosition;
        focusPosition = position;
        InvalidateCell(old);
        if (!IsSelectable())
            return;
        if (!addToSelection)
            selection.ResetSelection();
        switch (selectionMode)
        {
            case MouseButtonKind.Row:
                selection.SetRowSelected(position.Row, true);
                break;
            case MouseButtonKind.Column:
                selection.SetColumnSelected(position.Column, true);
                break;
            default:
                selection.SetPositionSelected(position, true);
                break;
        }
        Invalidate();
    }

    #endregion

    #region Controllers and events

    /// <summary>
    /// The controller of the grid: decides whether a cell may be edited and passes the value
    /// changes of cells on to their controllers.
    /// </summary>
    public GridController GetController()
    {
        return controller;
    }

    /// <summary>
    /// The cell under the mouse, Position.Empty when the mouse is not over a cell.
    /// </summary>
    public Position GetMouseCellPosition()
    {
        return mousePosition;
    }

    /// <summary>
    /// Runs the action on the controllers of the cell at the position, then on the default
    /// behaviour of the grid.
    /// </summary>
    private void Dispatch(Position position, Action<ICellController, GridCellContext> action)
    {
        Cell2 cell = GetCell(position);
        if (cell == null)
            return;
        GridCellContext context = new GridCellContext(this, position, cell);
        if (cell.GetControllers() != null)
            action(cell.GetControllers(), context);
        action(GridDefaultBehavior.Instance, context);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        Position position = PointToPosition(e.Location);
        if (position != mousePosition)
        {
            Position old = mousePosition;
            mousePosition = position;
            Dispatch(old, delegate(ICellController c, GridCellContext context) { c.OnMouseLeave(context, EventArgs.Empty); });
            Dispatch(position, delegate(ICellController c, GridCellContext context) { c.OnMouseEnter(context, EventArgs.Empty); });
        }
        Dispatch(position, delegate(ICellController c, GridCellContext context) { c.OnMouseMove(context, e); });
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        Position old = mousePosition;
        mousePosition = Position.Empty;
        Dispatch(old, delegate(ICellController c, GridCellContext context) { c.OnMouseLeave(context, e); });
    }

    protected override void OnMouseHover(EventArgs e)
    {
        base.OnMouseHover(e);
        Dispatch(mousePosition, delegate(ICellController c, GridCellContext context) { c.OnMouseHover(context, e); });
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        Focus();
        mouseDownPosition = PointToPosition(e.Location);
        Dispatch(mouseDownPosition, delegate(ICellController c, GridCellContext context) { c.OnMouseDown(context, e); });
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        Position position = PointToPosition(e.Location);
        Dispatch(position, delegate(ICellController c, GridCellContext context) { c.OnMouseUp(context, e); });
        if (e.Button == MouseButtons.Left && position == mouseDownPosition)
            Dispatch(position, delegate(ICellController c, GridCellContext context) { c.OnClick(context, EventArgs.Empty); });
        mouseDownPosition = Position.Empty;
    }

    protected override void OnDoubleClick(EventArgs e)
    {
        base.OnDoubleClick(e);
        Dispatch(PointToPosition(PointToClient(Control.MousePosition)), delegate(ICellController c, GridCellContext context) { c.OnDoubleClick(context, e); });
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Handled)
            return;
        if (IsValidPosition(focusPosition))
            Dispatch(focusPosition, delegate(ICellController c, GridCellContext context) { c.OnKeyDown(context, e); });
        else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            // Without a focused cell the first arrow key focuses the first cell after the headers.
            MoveFocus(0, 0, false);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);
        Dispatch(focusPosition, delegate(ICellController c, GridCellContext context) { c.OnKeyUp(context, e); });
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        base.OnKeyPress(e);
        Dispatch(focusPosition, delegate(ICellController c, GridCellContext context) { c.OnKeyPress(context, e); });
    }

    /// <summary>
    /// The arrow keys move the focused cell, also when the grid would pass them on.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
    {
        switch (keyData & Keys.KeyCode)
        {
            case Keys.Up:
            case Keys.Down:
            case Keys.Left:
            case Keys.Right:
                return true;
        }
        return base.IsInputKey(keyData);
    }

    /// <summary>
    /// Moves the focused cell by the given rows and columns, staying in the scrolling cells.
    /// </summary>
    internal void MoveFocus(int rows, int columns, bool addToSelection)
    {
        if (GetRows().GetCount() <= fixedRows || GetColumns().GetCount() <= fixedColumns)
            return;
        Position from = IsValidPosition(focusPosition) ? focusPosition : new Position(fixedRows, fixedColumns);
        int row = Math.Max(fixedRows, Math.Min(GetRows().GetCount() - 1, from.Row + rows));
        int column = Math.Max(fixedColumns, Math.Min(GetColumns().GetCount() - 1, from.Column + columns));
        SelectPosition(new Position(row, column), addToSelection);
    }

    #endregion

    #region Tooltip

    public ToolTip GetToolTip()
    {
        return toolTip;
    }

    /// <summary>
    /// Sets the tooltip shown over the grid; null or empty removes it.
    /// </summary>
    public void SetToolTipText(string text)
    {
        toolTip.SetToolTip(this, text);
    }

    #endregion

    #region Linked controls and range listeners

    /// <summary>
    /// The controls placed over cells (the editing controls); a control added here becomes a
    /// child of the grid.
    /// </summary>
    public LinkedControlList GetLinkedControls()
    {
        return linkedControls;
    }

    /// <summary>
    /// Places each linked control over its cell; a control without a cell keeps its place.
    /// </summary>
    public void ArrangeLinkedControls()
    {
        if (linkedControls == null)
            return;
        foreach (LinkedControl linked in linkedControls)
        {
            if (IsValidPosition(linked.GetPosition()))
                linked.GetControl().Bounds = RangeToRectangle(GetCellRange(linked.GetPosition()));
        }
    }

    /// <summary>
    /// The listeners told when cells of a range change.
    /// </summary>
    public List<ListenerBase> GetRangeListeners()
    {
        return rangeListeners;
    }

    /// <summary>
    /// Tells the listeners that accept the range that its cells changed.
    /// </summary>
    protected void OnRangeChanged(Cell2 cell, Range range)
    {
        CellEventArgs e = new CellEventArgs(this, cell, range);
        foreach (ListenerBase listener in rangeListeners.ToArray())
        {
            if (listener.AcceptsRange(range))
                listener.ProcessEvent(e);
        }
    }

    /// <summary>
    /// Called when the rows or columns were rebuilt: the old cells are gone, and so are their
    /// selection and focus.
    /// </summary>
    internal void OnStructureChanged()
    {
        selection.ResetSelection();
        focusPosition = Position.Empty;
        UpdateGridLayout();
    }

    #endregion

    /// <summary>
    /// Shows an error that happened while a cell was edited.
    /// </summary>
    public void OnUserException(EditExceptionEventArgs e)
    {
        MessageBox.Show(this, e.GetException().Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>
    /// The list of the controls placed over cells: adding one makes it a child of the grid.
    /// </summary>
    public sealed class LinkedControlList : Collection<LinkedControl>
    {
        private GridCell grid;

        internal LinkedControlList(GridCell grid)
        {
            this.grid = grid;
        }

        protected override void InsertItem(int index, LinkedControl item)
        {
            base.InsertItem(index, item);
            grid.Controls.Add(item.GetControl());
            grid.ArrangeLinkedControls();
        }

        protected override void RemoveItem(int index)
        {
            grid.Controls.Remove(this[index].GetControl());
            base.RemoveItem(index);
        }
    }

    /// <summary>
    /// Controller of a grid: decides whether a cell may be edited and passes the value changes of
    /// cells on to the controllers of the cell, and redraws the cell.
    /// </summary>
    public sealed class GridController
    {
        private GridCell grid;

        internal GridController(GridCell grid)
        {
            this.grid = grid;
        }

        /// <summary>
        /// A cell can be edited when it has an editor that allows editing and an editable model;
        /// when the user asks (byUser), its editor must also let the user start editing.
        /// </summary>
        public bool CanEnterEdit(Position position, bool byUser)
        {
            Cell2 cell = grid.GetCell(position);
            if (cell == null || cell.GetEditor() == null || !cell.GetEditor().EnableEdit)
                return false;
            if ((cell.GetModel().GetFlags() & CellFlags.Editable) != CellFlags.Editable)
                return false;
            return !byUser || cell.GetEditor().EditableMode != EditableMode.None;
        }

        /// <summary>
        /// The value of the cell is about to change; the controllers may replace the new value.
        /// </summary>
        public void OnValueChanging(GridCellContext context, ItemState state)
        {
            if (context.cell != null && context.cell.GetControllers() != null)
                context.cell.GetControllers().OnValueChanging(context, state);
        }

        /// <summary>
        /// The value of the cell has changed: the controllers are told the new value is in place
        /// (OnValidated) and the cell is drawn again.
        /// </summary>
        public void OnValueChanged(GridCellContext context, EventArgs e)
        {
            if (context.cell != null && context.cell.GetControllers() != null)
                context.cell.GetControllers().OnValidated(context, e);
            grid.InvalidateCell(context.position);
        }
    }
}

/// <summary>
/// Describes the columns of a grid: how many there are and how wide each is.
/// </summary>
public abstract class GridViewBase
{
    private GridCell grid;

    protected GridViewBase(GridCell grid)
    {
        this.grid = grid;
    }

    protected GridCell GetGrid()
    {
        return grid;
    }

    public abstract int GetCount();

    /// <summary>
    /// Width of the column in pixels.
    /// </summary>
    public abstract int GetWidth(int column);

    /// <summary>
    /// The range of all the cells of the column.
    /// </summary>
    public Range GetRange(int column)
    {
        int rows = grid.GetRows().GetCount();
        if (rows == 0)
            return Range.Empty;
        return new Range(column, 0, column, rows - 1);
    }

    /// <summary>
    /// Called when the columns changed: the grid is laid out and drawn again.
    /// </summary>
    public virtual void RefreshView()
    {
        grid.OnStructureChanged();
    }
}

/// <summary>
/// Describes the rows of a grid: how many there are and how high each is.
/// </summary>
public abstract class GridLayoutBase
{
    private GridCell grid;

    protected GridLayoutBase(GridCell grid)
    {
        this.grid = grid;
    }

    protected GridCell GetGrid()
    {
        return grid;
    }

    public abstract int GetCount();

    /// <summary>
    /// Height of the row in pixels.
    /// </summary>
    public abstract int GetHeight(int row);

    /// <summary>
    /// The range of all the cells of the row.
    /// </summary>
    public Range GetRange(int row)
    {
        int columns = grid.GetColumns().GetCount();
        if (columns == 0)
            return Range.Empty;
        return new Range(0, row, columns - 1, row);
    }

    /// <summary>
    /// Index of the data item shown at a grid index: the rows after the fixed ones show the
    /// items in order.
    /// </summary>
    public virtual int IndexToDataSourceIndex(int index)
    {
        return index - grid.GetFixedRows();
    }

    /// <summary>
    /// Called when the rows changed: the grid is laid out and drawn again.
    /// </summary>
    public virtual void RefreshLayout()
    {
        grid.UpdateGridLayout();
    }
}

/// <summary>
/// Rows of a grid that all have the same height; their number is set by the grid's view when it
/// learns the size of the data.
/// </summary>
public abstract class ItemHolderBase : GridLayoutBase
{
    private int count;

    protected ItemHolderBase(GridCell target)
        : base(target)
    {
    }

    /// <summary>
    /// The grid the rows belong to.
    /// </summary>
    public GridCell GetTarget()
    {
        return GetGrid();
    }

    public override int GetCount()
    {
        return count;
    }

    internal void SetCount(int value)
    {
        count = Math.Max(0, value);
    }

    /// <summary>
    /// A row is as high as a line of the grid's font with some room around it.
    /// </summary>
    public override int GetHeight(int row)
    {
        return GetGrid().Font.Height + 6;
    }
}

/// <summary>
/// Columns of an ArrayGrid: one header column and one column for each column of the array, all
/// of the same width. Refreshing it reads the size of the array, for the rows as well.
/// </summary>
public sealed class ArrayGridView : GridViewBase
{
    private const int ColumnWidth = 80;
    private int count;

    public ArrayGridView(ArrayGrid grid)
        : base(grid)
    {
        // The array is shown below a header row and right of a header column.
        grid.SetFixedRows(1);
        grid.SetFixedColumns(1);
    }

    public override int GetCount()
    {
        return count;
    }

    public override int GetWidth(int column)
    {
        return ColumnWidth;
    }

    public override void RefreshView()
    {
        ArrayGrid grid = (ArrayGrid)GetGrid();
        Array data = grid.GetDataArray();
        if (data == null)
        {
            count = 0;
            grid.GetGridLayout().SetCount(0);
        }
        else
        {
            count = grid.GetFixedColumns() + data.GetLength(1);
            grid.GetGridLayout().SetCount(grid.GetFixedRows() + data.GetLength(0));
        }
        base.RefreshView();
    }
}

/// <summary>
/// A control placed over a cell of a grid (an editing control); the grid moves it with its cell.
/// </summary>
public sealed class LinkedControl
{
    private Control control;
    private Position position;

    public LinkedControl(Control control, Position position)
    {
        this.control = control;
        this.position = position;
    }

    public Control GetControl()
    {
        return control;
    }

    public Position GetPosition()
    {
        return position;
    }

    public void SetPosition(Position position)
    {
        this.position = position;
    }
}

/// <summary>
/// Base of the helpers that work out ranges of a grid (GridRangeProvider, GridRangeSelector).
/// </summary>
public abstract class GridCellBase
{
}
