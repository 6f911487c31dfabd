using System;
using System.Collections.Generic;

/// <summary>
/// Cell view that draws a dropdown button.
/// </summary>
public sealed class DropDownButtonCell : SourceGrid.Cells.Views.Cell
{
    #region Private variables
    /// <summary>
    /// Visual element used to draw the button in the cell, it manage the visual state (normal, pressed).
    /// It's no thread safe and read only, if you need to change a value Clone this class, change the values and return the clone.
    /// </summary>
    private IDropDownButton button = new DevAge.Drawing.VisualElements.DropDownButtonThemed();
    #endregion

    /// <summary>
    /// Default instance of the view.
    /// </summary>
    public static readonly DropDownButtonCell Default = new DropDownButtonCell();

    /// <summary>
    /// Initialize a new instance of the DropDownButtonCell class.
    /// </summary>
    public DropDownButtonCell()
    {
        //Set the anchor area of the button
        Button().SetAnchorArea(new DevAge.Drawing.AnchorArea
            (
            float.NaN, 
            0f,
            0f,
            0f,
            false,
            false)
            );
    }

    /// <summary>
    /// Clone constructor.
    /// </summary>
    /// <param name="other">Original instance that will be cloned.</param>
    public DropDownButtonCell(DropDownButtonCell other)
        :
        base(other)
    {
        //clone the visual element, for thread safe reasons.
        SetButton((IDropDownButton)other.Button().Clone());
    }

    /// <summary>
    /// This function is called each time the cell or column view change, event if the view is not specific for dropdown.
    /// </summary>
    /// <param name="context">The description of the cell.</param>
    protected override void OnLayout(GridCellContext context)
    {
        base.OnLayout(context);

        // Runs after the base layout on every layout pass, so the hot style tracks the mouse each
        // time the cell is laid out.
        UpdateButtonStyle(context);
    }

    /// <summary>
    /// Returns the button followed by the elements of the base view.
    /// </summary>
    /// <returns></returns>
    protected override IEnumerable<ViewElement> GetViewElements()
    {
        // The button is yielded ahead of the base elements. A null button is skipped so the base
        // view still draws.
        if (Button() != null)
            yield return Button();
        foreach (ViewElement baseElement in base.GetViewElements())
            yield return baseElement;
    }

    /// <summary>
    /// Changes the style of the button depending on whether the mouse is over the cell.
    /// </summary>
    /// <param name="context"></param>
    protected void UpdateButtonStyle(GridCellContext context)
    {
        //Change the style of the button
        if (context.GetRange().Contains(context.grid.GetMouseCellPosition()))
        {
            // This changes the button element in place, so views that share the element share the
            // style. The clone constructor copies the button for that reason.
            Button().SetStyle(DevAge.Drawing.ButtonStyle.Hot);
        }
        else
        {
            Button().SetStyle(DevAge.Drawing.ButtonStyle.Normal);
        }
    }

    /// <summary>
    /// Visual element used to draw the button in the dropdown, it manage the visual state (normal, pressed).
    /// It's no thread safe and read only, if you need to change a value Clone this class, change the values and return the clone.
    /// </summary>
    public IDropDownButton Button()
    {
        return this.button;
    }

    /// <summary>
    /// Visual element used to draw the button in the dropdown, it manage the visual state (normal, pressed).
    /// It's no thread safe and read only, if you need to change a value Clone this class, change the values and return the clone.
    /// </summary>
    /// <param name="value"></param>
    public void SetButton(IDropDownButton value)
    {
        // The given element is used as is and is not cloned, so it stays shared with the caller.
        this.button = value;
    }

    #region ICloneable Members

    /// <summary>
    /// Clone this element.
    /// </summary>
    public override object Clone()
    {
        // Goes through the clone constructor so the copy gets its own button element.
        return new DropDownButtonCell(this);
    }
    #endregion 
}
