// Stand-in for SourceGrid.Cells.Editors.EditorBase of the grid library (not served for this
// project), written from the calls made by 002_DriverInstaller. It is compiled into the program
// because EditorBase2 overrides its internal members, and it is the project's ImageByteConverter
// (value type, converter, standard values) with the editing state added.
using System;
using System.Drawing;

namespace SourceGrid.Cells.Editors
{
    /// <summary>
    /// Base of the cell editors: converts values for its cells, knows the cell being edited and
    /// stores the edited value in it. Which user actions start editing is set by EditableMode.
    /// </summary>
    public abstract class EditorBase : ImageByteConverter
    {
        private GridCellContext m_editCellContext = GridCellContext.Empty;
        private bool m_enableEdit = true;
        private EditableMode m_editableMode = EditableMode.Default;
        private bool m_enableCellDrawOnEdit;
        private bool m_useCellViewProperties = true;
        private bool m_allowNull = true;
        private object m_defaultValue;

        protected EditorBase(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Whether the cells of this editor can be edited at all.
        /// </summary>
        public bool EnableEdit
        {
            get { return m_enableEdit; }
            set { m_enableEdit = value; }
        }

        /// <summary>
        /// The user actions that start editing; None leaves the cells read-only for the user.
        /// </summary>
        public EditableMode EditableMode
        {
            get { return m_editableMode; }
            set { m_editableMode = value; }
        }

        /// <summary>
        /// Whether the cell is still drawn under the editing control.
        /// </summary>
        public bool EnableCellDrawOnEdit
        {
            get { return m_enableCellDrawOnEdit; }
            set { m_enableCellDrawOnEdit = value; }
        }

        /// <summary>
        /// Whether the editing control takes the colours and font of the cell view.
        /// </summary>
        public bool UseCellViewProperties
        {
            get { return m_useCellViewProperties; }
            set { m_useCellViewProperties = value; }
        }

        public void SetAllowNull(bool value)
        {
            m_allowNull = value;
        }

        /// <summary>
        /// The value used when the edited value cannot be set.
        /// </summary>
        public object GetDefaultValue()
        {
            return m_defaultValue;
        }

        public void SetDefaultValue(object value)
        {
            m_defaultValue = value;
        }

        public bool IsEditing
        {
            get { return !m_editCellContext.IsEmpty(); }
        }

        /// <summary>
        /// The cell being edited, GridCellContext.Empty when not editing.
        /// </summary>
        public GridCellContext EditCellContext
        {
            get { return m_editCellContext; }
        }

        public Cell2 EditCell
        {
            get { return m_editCellContext.cell; }
        }

        public void SetEditCell(GridCellContext context)
        {
            m_editCellContext = context;
        }

        /// <summary>
        /// Starts editing the cell (GridCellContext.BeginEdit has checked it is in a grid);
        /// editors with a control (EditorBase2) remember the cell and show the control.
        /// </summary>
        internal virtual void StartEditing(GridCellContext context)
        {
        }

        /// <summary>
        /// Ends editing, storing the edited value unless cancel is set; false when the edit
        /// stays open.
        /// </summary>
        internal abstract bool EndEditing(bool cancel);

        /// <summary>
        /// Stores the edited value in the cell being edited.
        /// </summary>
        public abstract bool ApplyEdit();

        public abstract object GetEditedValue();

        /// <summary>
        /// Converts the value to the value type of the editor and stores it in the cell.
        /// </summary>
        public bool SetCellValue(GridCellContext context, object value)
        {
            if (value == null && !m_allowNull)
                throw new ArgumentNullException("value", "The cell does not accept an empty value.");
            context.SetValue(ObjectToValue(value));
            return true;
        }

        /// <summary>
        /// The display text of a value of the cell.
        /// </summary>
        public virtual string FormatValue(object value)
        {
            return GetDisplay(value);
        }

        /// <summary>
        /// The smallest size of the editing area.
        /// </summary>
        public virtual Size GetMinimumSize(GridCellContext context)
        {
            return Size.Empty;
        }

        /// <summary>
        /// A typed character sent to the editor, which starts editing with it.
        /// </summary>
        public virtual void SendCharToEditor(char key)
        {
        }

        /// <summary>
        /// Reports an error of the editor to the grid of the edited cell.
        /// </summary>
        public virtual void OnEditException(EditExceptionEventArgs e)
        {
            if (EditCellContext.grid != null)
                EditCellContext.grid.OnUserException(e);
            else
                throw e.GetException();
        }
    }
}
