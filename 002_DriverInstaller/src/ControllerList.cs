using System;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Composite controller: each grid event is passed on to every tool in the list, so several
/// behaviours can sit behind one ICellController.
/// </summary>
public sealed class ControllerList : ICellController
{
    /// <summary>
    /// Made with the list, so the event methods can iterate it before any tool is added.
    /// </summary>
    private ControllerList.ToolList tools = new ControllerList.ToolList();

    public ControllerList()
    {
    }

    public ICellController GetTool(Type type)
    {
        return tools.FindByType(type);
    }

    public void AddTool(ICellController controller)
    {
        tools.Add(controller);
    }

    public void RemoveTool(ICellController controller)
    {
        tools.Remove(controller);
    }

    /// <summary>
    /// Tools receive the event in list order, one after another.
    /// </summary>
    public void OnMouseDown(GridCellContext context, MouseEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnMouseDown(context, e);
        }
    }

    public void OnMouseUp(GridCellContext context, MouseEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnMouseUp(context, e);
        }
    }

    public void OnMouseMove(GridCellContext context, MouseEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnMouseMove(context, e);
        }
    }

    public void OnMouseHover(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnMouseHover(context, e);
        }
    }

    public void OnMouseLeave(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnMouseLeave(context, e);
        }
    }

    /// <summary>
    /// Every tool gets the key even after an earlier one sets e.Handled, because the loop never
    /// checks it.
    /// </summary>
    public void OnKeyDown(GridCellContext context, KeyEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnKeyDown(context, e);
        }
    }

    public void OnKeyUp(GridCellContext context, KeyEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnKeyUp(context, e);
        }
    }

    public void OnKeyPress(GridCellContext context, KeyPressEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnKeyPress(context, e);
        }
    }

    public void OnClick(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnClick(context, e);
        }
    }

    public void OnDoubleClick(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnDoubleClick(context, e);
        }
    }

    public void OnMouseEnter(GridCellContext context, EventArgs e)
    {
        for (int i = 0; i < tools.Count; i++)
        {
            tools[i].OnMouseEnter(context, e);
        }
    }

    /// <summary>
    /// All tools run even after one sets e.Cancel, so a later tool can clear a cancel set by an
    /// earlier one.
    /// </summary>
    public void OnValidating(GridCellContext context, CancelEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnValidating(context, e);
        }
    }

    public void OnValidated(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnValidated(context, e);
        }
    }

    /// <summary>
    /// As with validating, a later tool's e.Cancel overwrites an earlier one's.
    /// </summary>
    public void OnClosing(GridCellContext context, CancelEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnClosing(context, e);
        }
    }

    public void OnClosed(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnClosed(context, e);
        }
    }

    public void OnPaintOverlay(GridCellContext context, ItemState state)
    {
        foreach (ICellController current in tools)
        {
            current.OnPaintOverlay(context, state);
        }
    }

    public void OnActivated(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnActivated(context, e);
        }
    }

    /// <summary>
    /// Same as validating: each tool sees and may overwrite e.Cancel.
    /// </summary>
    public void OnActivating(GridCellContext context, CancelEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnActivating(context, e);
        }
    }

    public void OnDeselect(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnDeselect(context, e);
        }
    }

    public void OnDisposing(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnDisposing(context, e);
        }
    }

    /// <summary>
    /// Stops at the first tool that refuses, and later tools are not asked. An empty list answers
    /// true.
    /// </summary>
    public bool CanDeactivate(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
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
        foreach (ICellController current in tools)
        {
            current.OnDragEnter(context, e);
        }
    }

    public void OnDragOver(GridCellContext context, DragEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnDragOver(context, e);
        }
    }

    public void OnDragLeave(GridCellContext context, EventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnDragLeave(context, e);
        }
    }

    public void OnDragDrop(GridCellContext context, DragEventArgs e)
    {
        foreach (ICellController current in tools)
        {
            current.OnDragDrop(context, e);
        }
    }

    public void OnGiveFeedback(GridCellContext context, GiveFeedbackEventArgs e)
    {
        foreach (ICellController current in tools)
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
