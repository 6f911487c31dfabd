using System;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Receives the events of the cells it is added to: the grid passes each mouse, key, edit and
/// drag event of a cell on to the controllers of that cell.
/// </summary>
public interface ICellController
{
    void OnMouseDown(GridCellContext context, MouseEventArgs e);
    void OnMouseUp(GridCellContext context, MouseEventArgs e);
    void OnMouseMove(GridCellContext context, MouseEventArgs e);
    void OnMouseEnter(GridCellContext context, EventArgs e);
    void OnMouseLeave(GridCellContext context, EventArgs e);
    void OnMouseHover(GridCellContext context, EventArgs e);
    void OnClick(GridCellContext context, EventArgs e);
    void OnDoubleClick(GridCellContext context, EventArgs e);
    void OnKeyDown(GridCellContext context, KeyEventArgs e);
    void OnKeyUp(GridCellContext context, KeyEventArgs e);
    void OnKeyPress(GridCellContext context, KeyPressEventArgs e);
    void OnValidating(GridCellContext context, CancelEventArgs e);
    void OnValidated(GridCellContext context, EventArgs e);
    void OnClosing(GridCellContext context, CancelEventArgs e);
    void OnClosed(GridCellContext context, EventArgs e);
    /// <summary>
    /// The value of the cell is about to change; the state holds the old and the new value.
    /// </summary>
    void OnValueChanging(GridCellContext context, ItemState state);
    void OnActivated(GridCellContext context, EventArgs e);
    void OnActivating(GridCellContext context, CancelEventArgs e);
    void OnDeselect(GridCellContext context, EventArgs e);
    void OnDisposing(GridCellContext context, EventArgs e);
    bool CanDeactivate(GridCellContext context, EventArgs e);
    void OnDragEnter(GridCellContext context, DragEventArgs e);
    void OnDragOver(GridCellContext context, DragEventArgs e);
    void OnDragLeave(GridCellContext context, EventArgs e);
    void OnDragDrop(GridCellContext context, DragEventArgs e);
    void OnGiveFeedback(GridCellContext context, GiveFeedbackEventArgs e);
}
