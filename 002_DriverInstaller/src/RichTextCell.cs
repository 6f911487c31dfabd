/*
 * Editable grid cell combining the rich text view and model, the shortcut controller and a
 * RichTextBoxEditor for editing.
 */
using SourceGrid.Cells.Models;
using SourceGrid.Cells.Views;

public sealed class RichTextCell : EditableCell
{
    public RichTextCell()
    {
        this.SetView(SourceGrid.Cells.Views.RichTextBox.Default);
        this.GetModel().AddModel(new SourceGrid.Cells.Models.RichTextBox());
        this.AddController(RichTextControllers.Shortcuts);
        this.SetEditor(new RichTextBoxEditor());
    }
}
