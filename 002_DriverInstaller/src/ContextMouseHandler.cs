using System;
using System.Windows.Forms;

/// <summary>
/// Redraws the cell under the mouse on every mouse action.
/// </summary>
public sealed class ContextMouseHandler : ItemPanelBase
{
    public static readonly ContextMouseHandler Default = new ContextMouseHandler();

    public override void OnMouseDown(GridCellContext sender, System.Windows.Forms.MouseEventArgs e)
    {
        base.OnMouseDown(sender, e);
        // Each mouse event repaints the cell under the mouse so its pressed or hover look is
        // updated.
        sender.grid.InvalidateCell(sender.position);
    }

    public override void OnMouseUp(GridCellContext sender, System.Windows.Forms.MouseEventArgs e)
    {
        base.OnMouseUp(sender, e);
        sender.grid.InvalidateCell(sender.position);
    }

    /// <summary>
    /// Hover effect on the cell
    /// </summary>
    public override void OnMouseEnter(GridCellContext sender, EventArgs e)
    {
        base.OnMouseEnter(sender, e);
        sender.grid.InvalidateCell(sender.position);
    }

    /// <summary>
    /// Hover effect on the cell
    /// </summary>
    public override void OnMouseLeave(GridCellContext sender, EventArgs e)
    {
        base.OnMouseLeave(sender, e);
        sender.grid.InvalidateCell(sender.position);
    }
}
