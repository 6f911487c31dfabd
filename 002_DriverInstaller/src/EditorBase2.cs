/*
 * Wraps a Windows Forms control as a grid cell editor. The control is created once in the
 * constructor and kept hidden. On the first StartEditing it is linked into the grid's linked
 * controls and wired for key presses and validation. Each edit places the control at the cell,
 * loads the cell's value and shows it. EndEditing writes the value back or discards it, then parks
 * the control at an empty position. Typed and injected characters both pass through OnKeyPress
 * before ProcessKeyChar sees them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Base class for editors that edit a cell value with a Windows Forms control.
/// </summary>
[ToolboxItem(false)]
public abstract class EditorBase2 : SourceGrid.Cells.Editors.EditorBase
{
    #region <<Private variables>>
    private Control control;
    private GridCell attachedGrid;
    private LinkedControl linkedControl;
    private bool ending;
    private KeyPressEventHandler keyPressHandler;
    #endregion

    #region <<Abstract members>>
    /// <summary>
    /// Creates the control used for editing.
    /// </summary>
    protected abstract Control CreateControl();

    public abstract override object GetEditedValue();

    /// <summary>
    /// Sets the value shown by the editing control.
    /// </summary>
    public abstract void SetEditedValue(object value);

    /// <summary>
    /// Processes a character sent to the editor.
    /// </summary>
    protected abstract void ProcessKeyChar(char key);
    #endregion

    #region <<Construction / Destruction>>
    public EditorBase2(Type type)
        : base(type)
    {
        // CreateControl runs before any derived constructor body, so overrides must not rely on
        // fields that a derived constructor sets.
        control = CreateControl();
        if (Control() == null)
        {
            throw new AutoScrollNotSupportedException(StringTable.GetString(289355022));
        }
        // The control stays hidden until StartEditing positions and shows it.
        Control().Hide();
    }
    #endregion

    #region <<Properties>>
    /// <summary>
    /// Gets the control used for editing.
    /// </summary>
    public Control Control()
    {
        return control;
    }

    /// <summary>
    /// Gets the grid the control is attached to.
    /// </summary>
    public GridCell AttachedGrid()
    {
        return attachedGrid;
    }

    private bool IsAttached()
    {
        return attachedGrid != null;
    }
    #endregion

    #region <<Editing>>
    /// <summary>
    /// Runs only while attachedGrid is null, so the Validated and KeyPress handlers below are added
    /// once per editor, not once per edit.
    /// </summary>
    private void Attach(GridCell grid)
    {
        attachedGrid = grid;
        linkedControl = new LinkedControl(Control(), SourceGrid.Position.Empty);
        Control().Hide();
        grid.GetLinkedControls().Add(linkedControl);

        // When validation fires while editing, the edit is committed (cancel is false). Any
        // exception from EndEdit goes to OnEditException instead of escaping the event.
        Control().Validated += (sender, e) =>
        {
            try
            {
                if (IsEditing)
                {
                    EditCellContext.EndEdit(false);
                }
            }
            catch (Exception ex)
            {
                OnEditException(new EditExceptionEventArgs(ex));
            }
        };

        // Routes keys typed into the control through OnKeyPress, so handlers registered with
        // AddKeyPressHandler see them as well as characters from SendCharToEditor.
        Control().KeyPress += (sender, e) =>
        {
            if (e.Handled)
            {
                return;
            }
            OnKeyPress(e);
        };
    }

    internal override void StartEditing(GridCellContext context)
    {
        base.StartEditing(context);

        if (Control() == null)
        {
            throw new AutoScrollNotSupportedException(StringTable.GetString(289355022));
        }

        if (!IsEditing && EnableEdit)
        {
            if (EditCell != null)
            {
                // Having an edit cell while not yet editing is an inconsistent state, so it is
                // rejected rather than overwritten.
                throw new AutoScrollNotSupportedException(StringTable.GetString(289355043));
            }
            if (!IsAttached())
            {
                Attach(context.grid);
            }

            linkedControl.SetPosition(context.position);
            context.grid.ArrangeLinkedControls();
            ApplyCellViewProperties(context, Control());
            // SetEditCell must come before SetEditedValueSafe, because that method's error path
            // reads EditCellContext.grid.
            SetEditCell(context);
            SetEditedValueSafe(context.cell.GetModel().GetValueModel().GetValue(context));
            ShowControl(Control());
        }
    }

    /// <summary>
    /// Copies the colors and the font of the cell view to the control.
    /// </summary>
    protected virtual void ApplyCellViewProperties(GridCellContext context, Control target)
    {
        if (UseCellViewProperties)
        {
            target.BackColor = context.cell.GetView().GetBackColor();
            target.ForeColor = context.cell.GetView().ForeColor;
            target.Font = context.cell.GetView().GetFont();
        }
    }

    /// <summary>
    /// Shows the control and gives it the focus.
    /// </summary>
    protected virtual void ShowControl(Control target)
    {
        target.Show();
        target.BringToFront();
        target.Focus();
    }

    /// <summary>
    /// Returns true when there is nothing to apply. Exceptions from GetEditedValue or SetCellValue
    /// are reported, and the method then returns false.
    /// </summary>
    public override bool ApplyEdit()
    {
        bool applied;
        if (IsEditing)
        {
            try
            {
                applied = SetCellValue(EditCellContext, GetEditedValue());
            }
            catch (Exception ex)
            {
                OnEditException(new EditExceptionEventArgs(ex));
                applied = false;
            }
        }
        else
        {
            applied = true;
        }
        return applied;
    }

    internal override bool EndEditing(bool cancel)
    {
        if (!IsEditing)
        {
            return true;
        }
        // Blocks re-entry, for example when moving focus below fires Validated, which calls back
        // into EndEdit. The nested call returns false, and the finally block clears the flag.
        if (ending)
        {
            return false;
        }

        ending = true;
        try
        {
            bool success = true;
            if (cancel)
            {
                // On cancel, the control is reloaded with the cell's current value, discarding
                // what the user typed.
                UpdateEditedValue();
            }

            // Focus must leave the control first. If the grid refuses focus, the edit stays open
            // and nothing is applied.
            if (Control().ContainsFocus && !EditCellContext.grid.Focus())
            {
                success = false;
            }

            if (success && !cancel)
            {
                success = ApplyEdit();
            }

            if (success)
            {
                HideControl();
                linkedControl.SetPosition(SourceGrid.Position.Empty);
                SetEditCell(GridCellContext.Empty);
            }
            else if (!Control().ContainsFocus)
            {
                // On failure the control keeps or regains focus, so the user can correct the
                // value.
                Control().Focus();
            }
            return success;
        }
        finally
        {
            ending = false;
        }
    }

    private void HideControl()
    {
        try
        {
            // Invokes, by reflection, the parameterless method named by the string table entry.
            // Any failure, including a missing method, falls back to Hide.
            Control().GetType().GetMethod(StringTable.GetString(289355127)).Invoke(Control(), null);
        }
        catch
        {
            Control().Hide();
        }
    }

    /// <summary>
    /// Reloads the edited value from the cell being edited.
    /// </summary>
    public virtual void UpdateEditedValue()
    {
        if (EditCell == null)
        {
            throw new AutoScrollNotSupportedException(StringTable.GetString(289355130));
        }
        SetEditedValueSafe(EditCell.GetModel().GetValueModel().GetValue(EditCellContext));
    }

    /// <summary>
    /// Sets the edited value; on failure reports the error and sets the default value.
    /// </summary>
    public void SetEditedValueSafe(object value)
    {
        try
        {
            SetEditedValue(value);
        }
        catch (Exception ex)
        {
            EditCellContext.grid.OnUserException(new EditExceptionEventArgs(new EditValueException(ex)));
            // The error is reported first, then the control shows the editor's default value.
            SetEditedValue(GetDefaultValue());
        }
    }
    #endregion

    #region <<Key handling>>
    public void AddKeyPressHandler(KeyPressEventHandler value)
    {
        keyPressHandler += value;
    }

    public void RemoveKeyPressHandler(KeyPressEventHandler value)
    {
        keyPressHandler -= value;
    }

    protected virtual void OnKeyPress(KeyPressEventArgs e)
    {
        if (e.Handled)
        {
            return;
        }
        if (keyPressHandler != null)
        {
            keyPressHandler(this, e);
        }
    }

    public sealed override void SendCharToEditor(char key)
    {
        KeyPressEventArgs e = new KeyPressEventArgs(key);
        OnKeyPress(e);
        if (e.Handled)
        {
            return;
        }
        // Passes e.KeyChar, not key, so a handler that changes KeyChar without marking the event
        // handled alters the character that gets processed.
        ProcessKeyChar(e.KeyChar);
    }
    #endregion

    public override System.Drawing.Size GetMinimumSize(GridCellContext context)
    {
        // Size.Empty imposes no size constraint, so the control reports its natural preferred
        // size.
        return Control().GetPreferredSize(System.Drawing.Size.Empty);
    }
}
