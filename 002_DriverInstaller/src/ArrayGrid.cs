using System;

/// <summary>
/// Grid that shows the values of a two-dimensional array
/// </summary>
[System.ComponentModel.ToolboxItem(true)]
public sealed class ArrayGrid : GridCell
{
    #region Fields

    private Array dataArray;
    private Cell2 dataCell;
    private bool selectable;
    private Cell2 headerCell = new ColumnHeaderCell();
    private Cell2 rowHeaderCell = new ReadOnlyCell();
    private Cell2 cornerCell = new GridHeaderConfig();

    #endregion

    #region Constructor
    public ArrayGrid()
    {
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets a value that determines whether the cells of the grid can be selected.
    /// </summary>
    public override bool IsSelectable()
    {
        return selectable;
    }

    /// <summary>
    /// Sets a value that determines whether the cells of the grid can be selected.
    /// </summary>
    public override void SetSelectable(bool value)
    {
        selectable = value;
    }

    #endregion

    protected override GridViewBase CreateView()
    {
        return new ArrayGridView(this);
    }

    protected override GridLayoutBase CreateLayout()
    {
        return new ItemHolder(this);
    }

    /// <summary>
    /// Returns the cell used for the specified row and column.
    /// </summary>
    public override Cell2 GetCell(int row, int column)
    {
        // The corner is tested first because it is both a fixed row and a fixed column. With one
        // fixed row and column, (0,0) is the corner, (0,3) a header, (3,0) a row header and (2,2)
        // data.
        if (row < GetFixedRows() && column < GetFixedColumns())
            return cornerCell;
        if (row < GetFixedRows())
            return headerCell;
        if (column < GetFixedColumns())
            return rowHeaderCell;
        // Null while no array is set.
        return dataCell;
    }

    public ArrayGridView GetGridView()
    {
        return (ArrayGridView)GetCurrentView();
    }

    public ItemHolder GetGridLayout()
    {
        return (ItemHolder)GetCurrentLayout();
    }

    #region Public custom DataSource methods

    /// <summary>
    /// Returns the two-dimensional array shown by the grid.
    /// </summary>
    public Array GetDataArray()
    {
        return dataArray;
    }

    /// <summary>
    /// Sets the two-dimensional array shown by the grid.
    /// </summary>
    public void SetDataArray(Array value)
    {
        // Null is accepted and clears the data cell. Any array whose rank is not 2 is rejected
        // before the field changes.
        if (value != null && value.Rank != 2)
            throw new AutoScrollNotSupportedException("DataSource must be a 2 dimensional array");

        dataArray = value;
        RebuildGrid();
    }

    /// <summary>
    /// Initialize the grid.
    /// </summary>
    protected void RebuildGrid()
    {
        SetDataCell(null);

        if (dataArray != null)
        {
            // A new data cell is built on every rebuild. Its editor is chosen from the element
            // type, so an int[,] gets the default editor for Int32.
            dataCell = new EditableCell();
            dataCell.GetModel().SetValueModel(new EditableValueModel());
            dataCell.SetEditor(CellEditorFactory.CreateDefaultEditor(dataArray.GetType().GetElementType()));
        }

        // The view and layout are refreshed after the data cell is replaced, so they pick up the
        // new cell.
        GetGridView().RefreshView();
        GetGridLayout().RefreshLayout();
    }

    #endregion

    public Cell2 GetHeaderCell()
    {
        return headerCell;
    }

    /// <summary>
    /// Changing the header, row header, corner or data cell does not refresh the grid. A rebuild or
    /// redraw is needed for it to show.
    /// </summary>
    public void SetHeaderCell(Cell2 value)
    {
        headerCell = value;
    }

    public Cell2 GetRowHeaderCell()
    {
        return rowHeaderCell;
    }

    public void SetRowHeaderCell(Cell2 value)
    {
        rowHeaderCell = value;
    }

    public Cell2 GetCornerCell()
    {
        return cornerCell;
    }

    public void SetCornerCell(Cell2 value)
    {
        cornerCell = value;
    }

    public Cell2 GetDataCell()
    {
        return dataCell;
    }

    public void SetDataCell(Cell2 value)
    {
        dataCell = value;
    }
}
