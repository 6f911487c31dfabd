using System;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Composite controller: each grid event is passed on to every controller in the list, so several
/// behaviours can sit behind one ICellController.
/// </summary>
public sealed class ControllerList : ICellController
{
    /// <summary>
    /// Made with the list, so the event methods can iterate it before any controller is added.
    /// </summary>
    private ControllerList.ToolList controllers = new ControllerList.ToolList();

    public ControllerList()
    {
    }

    public ICellController GetController(Type type)
    {
        return controllers.FindByType(type);
    }

    public void AddController(ICellController controller)
    {
        controllers.Add(controller);
    }

    public void RemoveController(ICellController controller)
    {
        controllers.Remove(controller);
    }

    /// <summary>
    /// Controllers receive the event in list order, one after another.
    /// </summary>
    public void OnMouseDown(GridCellContext context, MouseEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnMouseDown(context, e);
        }
    }

    public void OnMouseUp(GridCellContext context, MouseEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnMouseUp(context, e);
        }
    }

    public void OnMouseMove(GridCellContext context, MouseEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnMouseMove(context, e);
        }
    }

    public void OnMouseHover(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnMouseHover(context, e);
        }
    }

    public void OnMouseLeave(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnMouseLeave(context, e);
        }
    }

    /// <summary>
    /// Every controller gets the key even after an earlier one sets e.Handled, because the loop never
    /// checks it.
    /// </summary>
    public void OnKeyDown(GridCellContext context, KeyEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnKeyDown(context, e);
        }
    }

    public void OnKeyUp(GridCellContext context, KeyEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnKeyUp(context, e);
        }
    }

    public void OnKeyPress(GridCellContext context, KeyPressEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnKeyPress(context, e);
        }
    }

    public void OnClick(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnClick(context, e);
        }
    }

    public void OnDoubleClick(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnDoubleClick(context, e);
        }
    }

    public void OnMouseEnter(GridCellContext context, EventArgs e)
    {
        for (int i = 0; i < controllers.Count; i++)
        {
            controllers[i].OnMouseEnter(context, e);
        }
    }

    /// <summary>
    /// All controllers run even after one sets e.Cancel, so a later controller can clear a cancel set by an
    /// earlier one.
    /// </summary>
    public void OnValidating(GridCellContext context, CancelEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnValidating(context, e);
        }
    }

    public void OnValidated(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnValidated(context, e);
        }
    }

    /// <summary>
    /// As with validating, a later controller's e.Cancel overwrites an earlier one's.
    /// </summary>
    public void OnClosing(GridCellContext context, CancelEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnClosing(context, e);
        }
    }

    public void OnClosed(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnClosed(context, e);
        }
    }

    public void OnValueChanging(GridCellContext context, ItemState state)
    {
        foreach (ICellController current in controllers)
        {
            current.OnValueChanging(context, state);
        }
    }

    public void OnActivated(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnActivated(context, e);
        }
    }

    /// <summary>
    /// Same as validating: each controller sees and may overwrite e.Cancel.
    /// </summary>
    public void OnActivating(GridCellContext context, CancelEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnActivating(context, e);
        }
    }

    public void OnDeselect(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnDeselect(context, e);
        }
    }

    public void OnDisposing(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnDisposing(context, e);
        }
    }

    /// <summary>
    /// Stops at the first controller that refuses, and later controllers are not asked. An empty list answers
    /// true.
    /// </summary>
    public bool CanDeactivate(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            if (!current.CanDeactivate(context, e))
            {
                return false;
            }
        }
        return true;
    }

    public void OnDragEnter(GridCellContext context, DragEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnDragEnter(context, e);
        }
    }

    public void OnDragOver(GridCellContext context, DragEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnDragOver(context, e);
        }
    }

    public void OnDragLeave(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnDragLeave(context, e);
        }
    }

    public void OnDragDrop(GridCellContext context, DragEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnDragDrop(context, e);
        }
    }

    public void OnGiveFeedback(GridCellContext context, GiveFeedbackEventArgs e)
    {
        foreach (ICellController current in controllers)
        {
            current.OnGiveFeedback(context, e);
        }
    }

    public sealed class ToolList : TrackedList<ICellController>
    {
        public ToolList()
        {
        }
    }
}
