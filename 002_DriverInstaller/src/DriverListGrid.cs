using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid;

/// <summary>
/// Installer user interface tool. This is a SourceGrid based
/// implementation of the user interface
/// </summary>
public sealed class DriverListGrid : Grid
{
    /// <summary>
    /// Columns contained in the grid
    /// </summary>
    public enum Column
    {
        Name,
        Location,
        DriverSource
    }

    /// <summary>
    /// Context menu providing available actions
    /// </summary>
    protected new ContextMenuStrip ContextMenu;
    /// <summary>
    /// Controller used for showing the context menu
    /// </summary>
    protected ContextMenuMouseHandler ContextMenuHelper;
    /// <summary>
    /// Cell controller used for showing tooltips
    /// </summary>
    protected SourceGrid.Cells.Controllers.ToolTipText ToolTipController;
    /// <summary>
    /// Cell controller used for showing the context menu beside the driver source cell
    /// </summary>
    protected SourceGrid.Cells.Controllers.Button DropDownController;
    /// <summary>
    /// Read-only editor used for text cells
    /// </summary>
    protected ConverterCellEditor TextEditor;

    /// <summary>
    /// Default constructor
    /// </summary>
    public DriverListGrid()
    {
        // Initialize general grid
        string[] enumNames = Enum.GetNames(typeof(Column));

        // One column per Column enum member, so adding a member adds a grid column; header text is
        // looked up by a resource key ending in the member name.
        ColumnsCount = enumNames.Length;
        // Row 0 is the fixed header row; every driver row starts at index 1, which LoadProducts,
        // ApplyRowViews and the Ctrl+A handler all rely on.
        FixedRows = 1;
        Rows.Insert(0);

        // Create row title column headers
        for (int i = 0; i < enumNames.Length; i++)
        {
            ColumnTitle columnHeader = ColumnTitle.FromText(UiResources.GetResourceManager().GetString(StringTable.GetString(289377243) + enumNames[i]));
            // Column width is set once from the header text and never grows, because auto sizing
            // is switched off below.
            Columns[i].Width = columnHeader.TextWidth;
            SourceGrid.Cells.ColumnHeader columnHeaderCell = new SourceGrid.Cells.ColumnHeader(columnHeader.Text);
            // Sorting stays off so that row order keeps matching the order of the array passed to
            // LoadProducts.
            columnHeaderCell.AutomaticSortEnabled = false;
            this[0, i] = columnHeaderCell;
        }

        // Disable automatic sizing of the columns
        foreach (PropertyDescriptorBase columnInfo in Columns)
        {
            columnInfo.AutoSizeMode = SourceGrid.AutoSizeMode.None;
        }

        // Prepare re-usable controllers

        ToolTipController = new SourceGrid.Cells.Controllers.ToolTipText();
        ToolTipController.IsBalloon = false;

        DropDownController = new SourceGrid.Cells.Controllers.Button();
        // The handler opens the menu at the top-right corner of the clicked cell rather than at
        // the mouse position.
        DropDownController.Executed += new EventHandler(delegate(object sender, EventArgs e)
        {
            GridCellContext cellContext = (GridCellContext)sender;
            Rectangle cellRectangle = cellContext.grid.RangeToRectangle(cellContext.GetRange());
            Point menuLocation = new Point(cellRectangle.Right, cellRectangle.Top);
            // ContextMenu is null until SetContextMenu has been called, so that call must come
            // before any drop-down click.
            ContextMenu.Show(this, menuLocation);
        });

        TextEditor = new ConverterCellEditor(typeof(string));
        TextEditor.EditableMode = SourceGrid.EditableMode.None;
    }

    /// <summary>
    /// Accesses list of context menu elements available
    /// </summary>
    /// <returns></returns>
    public ContextMenuStrip GetContextMenu()
    {
        return ContextMenu;
    }

    /// <summary>
    /// Sets list of menu contest menu elements available
    /// </summary>
    /// <param name="value"></param>
    public void SetContextMenu(ContextMenuStrip value)
    {
        ContextMenu = value;
        // A new handler is built for each menu, but cells that already hold the previous handler
        // keep it until LoadProducts runs again.
        ContextMenuHelper = new ContextMenuMouseHandler(ContextMenu);
    }

    /// <summary>
    /// Gets list of currently selected driver products
    /// </summary>
    /// <returns></returns>
    public Component[] GetSelectedProducts()
    {
        // Returns null, not an empty array, when nothing is selected; callers must check for null.
        if (!Selection.HasSelection())
        {
            return null;
        }

        List<Component> driverList = new List<Component>();
        RangeRegion rangeRegion = Selection.GetSelectedRegion();

        // Each selected row counts once however many of its cells are selected, and its Tag gives
        // back the Component stored by LoadProducts.
        int[] selectedRows = rangeRegion.GetRowsIndex();
        foreach (int rowIndex in selectedRows)
        {
            RowInfo gridRow = Rows[rowIndex];
            Component driver = (Component)gridRow.Tag;

            driverList.Add(driver);
        }
        return driverList.ToArray();
    }

    /// <summary>
    /// Loads driver grid cells with given driver products
    /// </summary>
    /// <param name="driverArray"></param>
    public void LoadProducts(Component[] driverArray)
    {
        // Clears every driver row but keeps the header row, so loading twice never duplicates
        // entries.
        if (Rows.Count > 1)
        {
            Rows.RemoveRange(1, Rows.Count - 1);
        }

        // A null array throws here after the old rows are cleared; an empty array leaves only the
        // header.
        foreach (Component driver in driverArray)
        {
            int rowIndex = Rows.Count;
            Rows.Insert(rowIndex);
            // Tag holds the Component so that selection and enable state can be mapped back to
            // their driver.
            Rows[rowIndex].Tag = driver;
            Rows[rowIndex].Height = 23;

            string nameToolTip = driver.GetDescription();
            ComClassInfo driverPackage = driver.GetOwner();

            string driverToolTip;
            if (driverPackage == null)
            {
                driverToolTip = null;
            }
            else
            {
                driverToolTip = StringTable.GetString(289377277) + driverPackage;
            }

            string driverSource;
            // Source text falls back in order: no package, then a package without a source, then
            // the source itself.
            if (driverPackage == null)
            {
                driverSource = driver.Title();
            }
            else if (driverPackage.Package() == null)
            {
                driverSource = driver.Summary();
            }
            else
            {
                driverSource = driverPackage.Package().ToString();
            }

            this[rowIndex, 0] = new GridBase(driver.GetDisplayName());
            this[rowIndex, 0].SetEditor(TextEditor);

            if (!string.IsNullOrEmpty(nameToolTip))
            {
                this[rowIndex, 0].ToolTipText = nameToolTip;
                this[rowIndex, 0].AddController(ToolTipController);
            }

            // Every cell gets the menu handler so that a right click on any column opens the same
            // menu; SetContextMenu must come first or a null handler is added.
            this[rowIndex, 0].AddController(ContextMenuHelper);

            this[rowIndex, 1] = new GridBase(driver.GetKeyName());
            this[rowIndex, 1].SetEditor(TextEditor);
            this[rowIndex, 1].AddController(ContextMenuHelper);

            DriverSourceCell driverSourceCell = new DriverSourceCell(driverSource);
            driverSourceCell.SetView(UiResources.GetLinkView());
            this[rowIndex, 2] = driverSourceCell;

            if (!string.IsNullOrEmpty(driverToolTip))
            {
                this[rowIndex, 2].ToolTipText = driverToolTip;
                this[rowIndex, 2].AddController(ToolTipController);
            }

            this[rowIndex, 2].AddController(ContextMenuHelper);
        }
    }

    /// <summary>
    /// Enables / disables cell based on given list
    /// </summary>
    /// <param name="choices"></param>
    public void ApplyRowViews(ResolvedReference[] choices)
    {
        SourceGrid.Cells.Views.Cell cellEnableView = new SourceGrid.Cells.Views.Cell();
        SourceGrid.Cells.Views.Cell cellDisableView = new SourceGrid.Cells.Views.Cell(cellEnableView);
        cellDisableView.ForeColor = System.Drawing.SystemColors.GrayText;


        SourceGrid.Cells.Views.Button cellEnableDriverView = new SourceGrid.Cells.Views.Button();
        cellEnableDriverView.Padding = new DevAge.Drawing.Padding(2f, 0f, 0f, 0f);
        cellEnableDriverView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleRight;
        cellEnableDriverView.ImageAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;

        CellView cellDisableDriverView = new SourceGrid.Cells.Views.Button(cellEnableDriverView);
        cellDisableDriverView.ForeColor = System.Drawing.SystemColors.ControlDark;

        // Starts after the header and expects rows that LoadProducts filled, each with a Component
        // in its Tag.
        for (int rowIndex = FixedRows; rowIndex < RowsCount; rowIndex++)
        {
            Component driver = (Component)Rows[rowIndex].Tag;

            bool rowEnabled = true;
            foreach (ResolvedReference notInstalledPackage in choices)
            {
                if (notInstalledPackage.isUpdate())
                {
                    continue;
                }

                // Matches by reference, so only the exact Component object placed in the row can
                // disable it; references marked as updates never disable a row.
                if (!notInstalledPackage.isUpdate() && notInstalledPackage.getDevice() == driver)
                {
                    rowEnabled = false;
                    break;
                }
            }

            this[rowIndex, 0].SetView(rowEnabled ? cellEnableView : cellDisableView);
            this[rowIndex, 1].SetView(rowEnabled ? cellEnableView : cellDisableView);

            this[rowIndex, 2].SetView(rowEnabled ? cellEnableDriverView : cellDisableDriverView);

            // Removing first keeps the button controller from being added twice when this runs
            // again for the same rows.
            this[rowIndex, 2].RemoveController(DropDownController);

            if (rowEnabled)
            {
                this[rowIndex, 2].AddController(DropDownController);
            }
        }
        Refresh();
    }

    /// <summary>
    /// Event responder for key down events to handle cell range key handling
    /// </summary>
    /// <param name="e"></param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Add keyboard shortcut range selection for driver cell range
        base.OnKeyDown(e);
        // Ctrl+A selects every driver row in all columns but not the header; with no driver rows
        // nothing is selected.
        if (e.Modifiers == Keys.Control && e.KeyCode == Keys.A)
        {
            if (RowsCount > FixedRows)
            {
                // The range starts at row FixedRows and spans RowsCount minus FixedRows rows, e.g.
                // 5 rows with 1 header select rows 1 to 4.
                SourceGrid.Range rangeDriver = SourceGrid.Range.From(new SourceGrid.Position(FixedRows, 0), RowsCount - FixedRows, ColumnsCount);
                Selection.SetRangeSelected(rangeDriver, true);
            }
        }
    }
}
