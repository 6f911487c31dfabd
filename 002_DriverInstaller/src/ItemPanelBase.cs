using System;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Base class of the cell controllers: answers every cell event by doing nothing, so a
/// controller overrides only the events it handles. A value change is passed on to
/// HandleValueChanging and a validation to HandleValidating.
/// </summary>
public abstract class ItemPanelBase : ICellController
{
    protected ItemPanelBase()
    {
    }

    public virtual void OnMouseDown(GridCellContext sender, MouseEventArgs e)
    {
    }

    public virtual void OnMouseUp(GridCellContext sender, MouseEventArgs e)
    {
    }

    public virtual void OnMouseMove(GridCellContext sender, MouseEventArgs e)
    {
    }

    public virtual void OnMouseEnter(GridCellContext sender, EventArgs e)
    {
    }

    public virtual void OnMouseLeave(GridCellContext sender, EventArgs e)
    {
    }

    public virtual void OnMouseHover(GridCellContext sender, EventArgs e)
    {
    }

    public virtual void OnClick(GridCellContext sender, EventArgs e)
    {
    }

    public virtual void OnDoubleClick(GridCellContext sender, EventArgs e)
    {
    }

    public virtual void OnKeyDown(GridCellContext sender, KeyEventArgs e)
    {
    }

    public virtual void OnKeyUp(GridCellContext sender, KeyEventArgs e)
    {
    }

    public virtual void OnKeyPress(GridCellContext sender, KeyPressEventArgs e)
    {
    }

    /// <summary>
    /// Passes the validation on to HandleValidating, which may cancel it.
    /// </summary>
    public virtual void OnValidating(GridCellContext sender, CancelEventArgs e)
    {
        HandleValidating(sender, e);
    }

    public virtual void OnValidated(GridCellContext sender, EventArgs e)
    {
    }

    public virtual void OnClosing(GridCellContext sender, CancelEventArgs e)
    {
    }

    public virtual void OnClosed(GridCellContext sender, EventArgs e)
    {
    }

    /// <summary>
    /// Passes the value change on to HandleValueChanging.
    /// </summary>
    public virtual void OnValueChanging(GridCellContext sender, ItemState state)
    {
        HandleValueChanging(sender, state);
    }

    public virtual void OnActivated(GridCellContext sender, EventArgs e)
    {
    }

    public virtual void OnActivating(GridCellContext sender, CancelEventArgs e)
    {
    }

    public virtual void OnDeselect(GridCellContext sender, EventArgs e)
    {
    }

    public virtual void OnDisposing(GridCellContext sender, EventArgs e)
    {
    }

    /// <summary>
    /// The cell may be left unless a controller refuses.
    /// </summary>
    public virtual bool CanDeactivate(GridCellContext sender, EventArgs e)
    {
        return true;
    }

    public virtual void OnDragEnter(GridCellContext sender, DragEventArgs e)
    {
    }

    public virtual void OnDragOver(GridCellContext sender, DragEventArgs e)
    {
    }

    public virtual void OnDragLeave(GridCellContext sender, EventArgs e)
    {
    }

    public virtual void OnDragDrop(GridCellContext sender, DragEventArgs e)
    {
    }

    public virtual void OnGiveFeedback(GridCellContext sender, GiveFeedbackEventArgs e)
    {
    }

    /// <summary>
    /// Called when the value of the cell is about to change.
    /// </summary>
    public virtual void HandleValueChanging(GridCellContext context, ItemState state)
    {
    }

    /// <summary>
    /// Called when the value of the cell is validated; setting e.Cancel refuses it.
    /// </summary>
    public virtual void HandleValidating(GridCellContext context, CancelEventArgs e)
    {
    }
}
