using System.Drawing;

/// <summary>
/// How a cell looks: its colours, font and border, the size its content needs, and the drawing
/// of the cell for the grid.
/// </summary>
public abstract class CellView
{
    public abstract Color ForeColor { get; set; }

    public abstract Color GetBackColor();

    public abstract Font GetFont();

    /// <summary>
    /// The size the content of the cell needs, at most the available size.
    /// </summary>
    public abstract Size GetPrintingSize(GridCellContext context, Size available);

    /// <summary>
    /// Sets the border drawn around the cell.
    /// </summary>
    public abstract void SetBorder(IBorder border);

    /// <summary>
    /// Draws the cell in area; a selected cell is drawn in the selection colours.
    /// </summary>
    internal abstract void DrawCell(GridCellContext context, Graphics graphics, Rectangle area, bool selected);
}
