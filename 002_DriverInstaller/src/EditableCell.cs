/*
 * A grid cell that bundles a model, a view, an optional editor and a controller list created on
 * demand. The parameterless constructor sets the default view, no editor, and a new model flagged
 * Editable. The typed constructor runs it first and then replaces the editor with the default one
 * for that type.
 */
using System;

/// <summary>
/// A cell with its own model, view, controllers and editor.
/// </summary>
public class EditableCell : Cell2
{
    private CellModel m_model;
    private CellView m_view;
    private ControllerList m_controllers;
    private SourceGrid.Cells.Editors.EditorBase m_editor;

    #region Constructors
    public EditableCell()
    {
        SetView(SourceGrid.Cells.Views.Cell.Default);
        SetEditor(null);
        SetModel(new CellModel());
        GetModel().SetFlags(CellFlags.Editable);
    }

    /// <summary>
    /// Creates a cell with the default editor for the given type.
    /// </summary>
    public EditableCell(Type type)
        : this()
    {
        SetEditor(CellEditorFactory.CreateDefaultEditor(type));
    }
    #endregion

    public CellModel GetModel()
    {
        return m_model;
    }

    public void SetModel(CellModel model)
    {
        // Because a null model is rejected here, GetModel never returns null after construction.
        if (model == null)
        {
            throw new AutoScrollNotSupportedException(StringTable.GetString(289354952));
        }

        m_model = model;
    }

    public virtual CellView GetView()
    {
        return m_view;
    }

    public virtual void SetView(CellView view)
    {
        // The view, like the model, can never be set to null.
        if (view == null)
        {
            throw new ArgumentNullException(StringTable.GetString(289354979));
        }

        m_view = view;
    }

    public ControllerList GetControllers()
    {
        return m_controllers;
    }

    public void AddController(ICellController controller)
    {
        // The list is created on the first add; before that, GetControllers returns null, and
        // removing or finding a controller does nothing.
        if (m_controllers == null)
        {
            m_controllers = new ControllerList();
        }

        m_controllers.AddController(controller);
    }

    public void RemoveController(ICellController controller)
    {
        if (m_controllers != null)
        {
            m_controllers.RemoveController(controller);
        }
    }

    public ICellController FindController(Type type)
    {
        if (m_controllers != null)
        {
            return m_controllers.GetController(type);
        }

        return null;
    }

    public T FindController<T>() where T : class, ICellController
    {
        return FindController(typeof(T)) as T;
    }

    public SourceGrid.Cells.Editors.EditorBase GetEditor()
    {
        return m_editor;
    }

    public void SetEditor(SourceGrid.Cells.Editors.EditorBase editor)
    {
        m_editor = editor;
    }

    public Cell2 Clone()
    {
        // MemberwiseClone copies only the references, so the clone shares its model, view,
        // controller list and editor with this cell.
        return (Cell2)MemberwiseClone();
    }
}
