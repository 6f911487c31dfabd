using System;
using SourceGrid.Cells.Models;

/// <summary>
/// A cell as the grid sees it: its model (value and other models), its view, its editor and its
/// controllers. One cell object can stand at many positions; the GridCellContext tells where.
/// </summary>
public interface Cell2
{
    CellModel GetModel();

    CellView GetView();

    SourceGrid.Cells.Editors.EditorBase GetEditor();

    void SetEditor(SourceGrid.Cells.Editors.EditorBase editor);

    /// <summary>
    /// The controllers that get the events of the cell; null when it has none.
    /// </summary>
    ControllerList GetControllers();
}

/// <summary>
/// What a cell allows.
/// </summary>
[Flags]
public enum CellFlags
{
    /// <summary>
    /// The value of the cell can be edited.
    /// </summary>
    Editable = 1
}

/// <summary>
/// Base of the value models of a cell (CellValueModel, ColumnValueModel, RowIndexValueModel).
/// </summary>
public abstract class CellModelBase
{
}

/// <summary>
/// The models of a cell: the value model that reads and writes its value, the other models the
/// cell carries (tooltip, rich text, ...) and the flags of the cell. A new model holds a value
/// of its own, null at first.
/// </summary>
public class CellModel
{
    private IValueModel valueModel = new CellValueModel();
    private TrackedList<object> models = new TrackedList<object>();
    private CellFlags flags;

    public CellModel()
    {
    }

    public IValueModel GetValueModel()
    {
        return valueModel;
    }

    public void SetValueModel(IValueModel model)
    {
        valueModel = model;
    }

    /// <summary>
    /// Adds a model to the cell; a value model replaces the value model of the cell.
    /// </summary>
    public void AddModel(object model)
    {
        if (model is IValueModel)
        {
            SetValueModel((IValueModel)model);
            return;
        }
        models.Add(model);
    }

    /// <summary>
    /// The first model of the cell that is of the type (the value model included), or null.
    /// </summary>
    public object FindModel(Type type)
    {
        if (type.IsInstanceOfType(valueModel))
            return valueModel;
        return models.FindByType(type);
    }

    public CellFlags GetFlags()
    {
        return flags;
    }

    public void SetFlags(CellFlags value)
    {
        flags = value;
    }
}

/// <summary>
/// Value model of the data cell of an ArrayGrid: reads and writes the element of the grid's array
/// at the position of the cell, counting from the first cell after the headers.
/// </summary>
public sealed class EditableValueModel : CellModelBase, IValueModel
{
    public EditableValueModel()
    {
    }

    public object GetValue(GridCellContext context)
    {
        ArrayGrid grid = (ArrayGrid)context.grid;
        return grid.GetDataArray().GetValue(context.position.Row - grid.GetFixedRows(), context.position.Column - grid.GetFixedColumns());
    }

    /// <summary>
    /// Stores the value; as for CellValueModel, the grid is told before (and may change the new
    /// value) and after.
    /// </summary>
    public void SetValue(GridCellContext context, object value)
    {
        ArrayGrid grid = (ArrayGrid)context.grid;
        ItemState change = new ItemState(GetValue(context), value);
        grid.GetController().OnValueChanging(context, change);
        grid.GetDataArray().SetValue(change.GetNewValue(), context.position.Row - grid.GetFixedRows(), context.position.Column - grid.GetFixedColumns());
        grid.GetController().OnValueChanged(context, EventArgs.Empty);
    }
}
