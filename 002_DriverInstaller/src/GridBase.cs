using SourceGrid;

/// <summary>
/// A cell of a grid that holds its own value, with an optional tooltip text. The grid it is put
/// in tells it its place, so the cell can give its own context (GetCellContext).
/// </summary>
public class GridBase : EditableCell
{
    private string m_toolTipText;
    private GridCell m_grid;
    private Position m_position = Position.Empty;

    public GridBase(object value)
    {
        GetModel().SetValueModel(new CellValueModel(value));
    }

    /// <summary>
    /// Text shown by the tooltip controller while the mouse is over the cell.
    /// </summary>
    public string ToolTipText
    {
        get { return m_toolTipText; }
        set { m_toolTipText = value; }
    }

    /// <summary>
    /// The context of this cell in the grid it is in (GridCellContext.Empty's grid and position
    /// while it is in none).
    /// </summary>
    public GridCellContext GetCellContext()
    {
        return new GridCellContext(m_grid, m_position, this);
    }

    /// <summary>
    /// Called by the grid when the cell is put at a position, or taken out (null grid).
    /// </summary>
    internal void SetPlace(GridCell grid, Position position)
    {
        m_grid = grid;
        m_position = position;
    }
}
