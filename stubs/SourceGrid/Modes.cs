// Stand-in for the SourceGrid.AutoSizeMode and SourceGrid.EditableMode enums of the grid library
// (not served for this project), written from the calls made by 002_DriverInstaller.
using System;

namespace SourceGrid
{
    /// <summary>
    /// Whether the grid widens a column to fit the cells put in it.
    /// </summary>
    public enum AutoSizeMode
    {
        None,
        EnableAutoSize
    }

    /// <summary>
    /// The user actions that start editing a cell.
    /// </summary>
    [Flags]
    public enum EditableMode
    {
        None = 0,
        DoubleClick = 1,
        F2Key = 2,
        AnyKey = 4,
        Default = DoubleClick | F2Key | AnyKey
    }
}
