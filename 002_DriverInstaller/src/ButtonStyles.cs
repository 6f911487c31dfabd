/*
 * Editable grid cell drawn with the default button view and wired to the shared
 * ContextMouseHandler controller.
 */
using SourceGrid.Cells.Views;

public class ButtonStyles : EditableCell
{
    public ButtonStyles()
    {
        this.SetView(SourceGrid.Cells.Views.Button.Default);
        this.AddController(ContextMouseHandler.Default);
    }
}
