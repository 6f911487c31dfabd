using System;

/// <summary>
/// Cell that edits its value with an editor created for the value type.
/// </summary>
public sealed class ReflectedEditor : EditableCell
{
    public ReflectedEditor()
    {
        this.GetModel().SetValueModel(new ColumnValueModel());
    }

    public static Cell2 CreateForType(Type t, bool enableEdit)
    {
        Cell2 ed;
        // Booleans get a check box cell with no editor assigned here. Every other type gets the
        // default editor for that type.
        if (t == typeof(bool))
        {
            ed = new CheckBoxCell();
        }
        else
        {
            ed = new ReflectedEditor();
            ed.SetEditor(CellEditorFactory.CreateDefaultEditor(t));
        }

        // When no editor is set, the cell is returned without these settings.
        if (ed.GetEditor() != null)
        {
            ed.GetEditor().SetAllowNull(true);
            ed.GetEditor().EnableEdit = enableEdit;
        }

        return ed;
    }
}
