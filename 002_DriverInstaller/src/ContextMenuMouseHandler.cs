/*
 * Opens a context menu when the right mouse button is released over a grid cell, first making sure
 * the clicked item is selected. The menu is given at construction and kept in one field.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shows a context menu when a cell is clicked with the right mouse button.
/// </summary>
public sealed class ContextMenuMouseHandler : ItemPanelBase
{
    private ContextMenuStrip m_contextMenu;

    public ContextMenuMouseHandler(ContextMenuStrip contextMenu)
    {
        SetContextMenu(contextMenu);
    }

    public override void OnMouseUp(GridCellContext sender, MouseEventArgs e)
    {
        base.OnMouseUp(sender, e);

        if (e.Button == MouseButtons.Right)
        {
            SelectionBase selection = sender.grid.GetSelection();

            // select the clicked cell if it is not already part of the selection.
            if (!selection.IsPositionSelected(sender.position))
            {
                // A click outside the current selection replaces it, while a click inside keeps a
                // multi-item selection so the menu applies to all of it. The grid's selection mode
                // decides what gets selected: the cell, its whole column or its whole row. Any
                // other mode throws.
                selection.ResetSelection();

                switch (sender.grid.GetSelectionMode())
                {
                    case MouseButtonKind.Cell:
                        selection.SetPositionSelected(sender.position, true);
                        break;
                    case MouseButtonKind.Column:
                        selection.SetColumnSelected(sender.position.Column, true);
                        break;
                    case MouseButtonKind.Row:
                        selection.SetRowSelected(sender.position.Row, true);
                        break;
                    default:
                        throw new System.InvalidOperationException(StringTable.GetString(289354296));
                }
            }

            GetContextMenu().Show(sender.grid, new Point(e.X, e.Y));
        }
    }

    public ContextMenuStrip GetContextMenu()
    {
        return m_contextMenu;
    }

    protected void SetContextMenu(ContextMenuStrip contextMenu)
    {
        m_contextMenu = contextMenu;
    }
}
