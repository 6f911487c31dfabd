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

    public static Cell2 CreateForType(Type type, bool enableEdit)
    {
        Cell2 cell;
        // Booleans get a check box cell with no editor assigned here. Every other type gets the
        // default editor for that type.
        if (type == typeof(bool))
        {
            cell = new CheckBoxCell();
        }
        else
        {
            cell = new ReflectedEditor();
            cell.SetEditor(CellEditorFactory.CreateDefaultEditor(type));
        }

        // When no editor is set, the cell is returned without these settings.
        if (cell.GetEditor() != null)
        {
            cell.GetEditor().SetAllowNull(true);
            cell.GetEditor().EnableEdit = enableEdit;
        }

        return cell;
    }
}
