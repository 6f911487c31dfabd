using SourceGrid.Cells.Controllers;

/// <summary>
/// Row header cell with support for resizing the height of the rows.
/// </summary>
public class ResizableGrid : EditableCell
{
    public ResizableGrid()
    {
        this.SetView(SourceGrid.Cells.Views.RowHeader.Default);

        this.AddController(HeaderController.Default);

        this.AddController(ContextMouseHandler.Default);

        this.SetResizeHeightEnabled(true);
    }

	/// <summary>
	/// Return true if the controller Resizable.ResizeHeight is present between the cell controllers.
	/// </summary>
	/// <returns></returns>
	public bool IsResizeHeightEnabled()
	{
		// The controller is compared by reference with the shared Resizable.ResizeHeight instance,
		// so any other Resizable instance found here counts as not enabled.
		return this.FindController(typeof(SourceGrid.Cells.Controllers.Resizable)) == SourceGrid.Cells.Controllers.Resizable.ResizeHeight;
	}

	/// <summary>
	/// Add/remove a controller to support resize of the rows, remove the resizing controller if the value is false.
	/// </summary>
	/// <param name="value"></param>
    public void SetResizeHeightEnabled(bool value)
	{
		// Returning early when nothing changes keeps the controller from being added twice or
		// removed when absent.
		if (value == IsResizeHeightEnabled())
			return;

		if (value)
			this.AddController(Resizable.ResizeHeight);
		else
			this.RemoveController(Resizable.ResizeHeight);
	}
}
