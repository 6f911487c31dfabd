using System;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid;
using SourceGrid.Cells.Models;

/// <summary>
/// A header cell: drawn as a header, not editable, and a click on it selects its row or column
/// (HeaderController). It shows the value of its model, none at first.
/// </summary>
public class GridHeaderConfig : EditableCell
{
    public GridHeaderConfig()
    {
        SetView(SourceGrid.Cells.Views.Header.Default);
        GetModel().SetFlags(GetModel().GetFlags() & ~CellFlags.Editable);
        AddController(HeaderController.Default);
    }
}

/// <summary>
/// Column header of an ArrayGrid: shows the index of its column among the data columns, the
/// first after the fixed columns being 0.
/// </summary>
public sealed class ColumnHeaderCell : GridHeaderConfig, IValueModel
{
    public ColumnHeaderCell()
    {
        GetModel().SetValueModel(this);
    }

    public object GetValue(GridCellContext context)
    {
        return context.position.Column - context.grid.GetFixedColumns();
    }

    public void SetValue(GridCellContext context, object value)
    {
        throw new NotSupportedException();
    }
}

/// <summary>
/// The controller of header cells: a left click on a row header selects the row, on a column
/// header the column, on the corner every cell; with Ctrl the earlier selection stays.
/// </summary>
public static class HeaderController
{
    public static readonly ItemPanelBase Default = new HeaderSelector();

    private sealed class HeaderSelector : ItemPanelBase
    {
        public override void OnMouseDown(GridCellContext sender, MouseEventArgs e)
        {
            base.OnMouseDown(sender, e);
            GridCell grid = sender.grid;
            if (e.Button != MouseButtons.Left || grid == null || !grid.IsSelectable())
                return;

            bool inFixedRow = sender.position.Row < grid.GetFixedRows();
            bool inFixedColumn = sender.position.Column < grid.GetFixedColumns();
            Range range;
            if (inFixedRow && inFixedColumn)
                range = grid.NormalizeRange(new Range(grid.GetFixedColumns(), grid.GetFixedRows(), int.MaxValue, int.MaxValue));
            else if (inFixedColumn)
                range = grid.NormalizeRange(new Range(grid.GetFixedColumns(), sender.position.Row, int.MaxValue, sender.position.Row));
            else if (inFixedRow)
                range = grid.NormalizeRange(new Range(sender.position.Column, grid.GetFixedRows(), sender.position.Column, int.MaxValue));
            else
                return;

            if ((Control.ModifierKeys & Keys.Control) == 0)
                grid.GetSelection().ResetSelection();
            if (!range.IsEmpty())
                grid.GetSelection().SetRangeSelected(range, true);
        }
    }
}

/// <summary>
/// Holder of the controller of rich text cells (Shortcuts): Ctrl+B, Ctrl+I and Ctrl+U switch bold,
/// italic and underline of the text of the cell through its rich text model.
/// </summary>
public static class RichTextControllers
{
    public static readonly ItemPanelBase Shortcuts = new RichTextShortcuts();

    private sealed class RichTextShortcuts : ItemPanelBase
    {
        public override void OnKeyDown(GridCellContext sender, KeyEventArgs e)
        {
            base.OnKeyDown(sender, e);
            if (e.Handled || !e.Control || sender.cell == null)
                return;

            FontStyle style;
            switch (e.KeyCode)
            {
                case Keys.B: style = FontStyle.Bold; break;
                case Keys.I: style = FontStyle.Italic; break;
                case Keys.U: style = FontStyle.Underline; break;
                default: return;
            }
            SourceGrid.Cells.Models.RichTextBox model = (SourceGrid.Cells.Models.RichTextBox)sender.cell.GetModel().FindModel(typeof(SourceGrid.Cells.Models.RichTextBox));
            if (model == null)
                return;
            Font font = model.GetSelectionFont(sender);
            if (font == null)
                font = sender.cell.GetView().GetFont();
            model.SetSelectionFont(sender, new Font(font, font.Style ^ style));
            e.Handled = true;
        }
    }
}

/// <summary>
/// The default behaviour of the cells of a grid, which the grid applies to every cell after its
/// own controllers: a left click selects the cell, the arrow keys move the selection, and a
/// double click, F2 or a typed character start editing as the editor's EditableMode allows
/// (a typed character is then passed to the editor).
/// </summary>
public class GridDefaultBehavior : ItemPanelBase
{
    internal static readonly GridDefaultBehavior Instance = new GridDefaultBehavior();

    public GridDefaultBehavior()
    {
    }

    private static bool Allows(GridCellContext context, EditableMode mode)
    {
        return context.cell.GetEditor() != null && (context.cell.GetEditor().EditableMode & mode) == mode;
    }

    public override void OnMouseDown(GridCellContext sender, MouseEventArgs e)
    {
        base.OnMouseDown(sender, e);
        // Header cells are left to their own controller.
        if (e.Button == MouseButtons.Left && sender.position.Row >= sender.grid.GetFixedRows() && sender.position.Column >= sender.grid.GetFixedColumns())
            sender.grid.SelectPosition(sender.position, (Control.ModifierKeys & Keys.Control) != 0);
    }

    public override void OnDoubleClick(GridCellContext sender, EventArgs e)
    {
        base.OnDoubleClick(sender, e);
        if (Allows(sender, EditableMode.DoubleClick))
            sender.BeginEdit();
    }

    public override void OnKeyDown(GridCellContext sender, KeyEventArgs e)
    {
        base.OnKeyDown(sender, e);
        if (e.Handled)
            return;
        bool add = e.Shift || e.Control;
        switch (e.KeyCode)
        {
            case Keys.Up: sender.grid.MoveFocus(-1, 0, add); break;
            case Keys.Down: sender.grid.MoveFocus(1, 0, add); break;
            case Keys.Left: sender.grid.MoveFocus(0, -1, add); break;
            case Keys.Right: sender.grid.MoveFocus(0, 1, add); break;
            case Keys.F2:
                if (Allows(sender, EditableMode.F2Key))
                    sender.BeginEdit();
                break;
            default:
                return;
        }
        e.Handled = true;
    }

    public override void OnKeyPress(GridCellContext sender, KeyPressEventArgs e)
    {
        base.OnKeyPress(sender, e);
        if (e.Handled || char.IsControl(e.KeyChar) || !Allows(sender, EditableMode.AnyKey))
            return;
        if (!sender.IsEditing())
            sender.BeginEdit();
        if (sender.IsEditing())
        {
            sender.cell.GetEditor().SendCharToEditor(e.KeyChar);
            e.Handled = true;
        }
    }
}

/// <summary>
/// A cell that shows a check box for a bool value, unchecked at first; a click or the space bar
/// switches it.
/// </summary>
public sealed class CheckBoxCell : EditableCell
{
    private static readonly CheckBoxView View = new CheckBoxView();
    private static readonly CheckBoxToggle Toggle = new CheckBoxToggle();

    public CheckBoxCell()
    {
        GetModel().SetValueModel(new CellValueModel(false));
        SetView(View);
        AddController(Toggle);
    }

    /// <summary>
    /// Draws the check box at the left of the cell instead of text.
    /// </summary>
    private sealed class CheckBoxView : SourceGrid.Cells.Views.Cell
    {
        protected override void DrawBackground(GridCellContext context, Graphics graphics, Rectangle area, bool selected)
        {
            base.DrawBackground(context, graphics, area, selected);
            int size = Math.Min(13, Math.Min(area.Width, area.Height) - 2);
            if (size <= 0)
                return;
            Rectangle box = new Rectangle(area.X + 3, area.Y + (area.Height - size) / 2, size, size);
            ButtonState state = true.Equals(context.GetValue()) ? ButtonState.Checked : ButtonState.Normal;
            ControlPaint.DrawCheckBox(graphics, box, state | ButtonState.Flat);
        }

        protected override string GetDisplayText(GridCellContext context)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Switches the value of the cell.
    /// </summary>
    private sealed class CheckBoxToggle : ItemPanelBase
    {
        public override void OnClick(GridCellContext sender, EventArgs e)
        {
            base.OnClick(sender, e);
            Switch(sender);
        }

        public override void OnKeyPress(GridCellContext sender, KeyPressEventArgs e)
        {
            base.OnKeyPress(sender, e);
            if (e.KeyChar == ' ' && !e.Handled)
            {
                Switch(sender);
                e.Handled = true;
            }
        }

        private static void Switch(GridCellContext context)
        {
            context.SetValue(!true.Equals(context.GetValue()));
        }
    }
}
