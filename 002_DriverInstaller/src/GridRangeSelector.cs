using SourceGrid;
using System;

public sealed class GridRangeSelector : GridCellBase
{
    public GridRangeSelector()
    {
    }

    /// <summary>
    /// Example: 5 rows, 1 fixed row and 3 columns give Range(0, 1, 2, 4). No rows below the fixed
    /// rows give Range.Empty.
    /// </summary>
    public Range GetSelectionRange(GridCell cell)
    {
        if (cell.GetRows().GetCount() > cell.GetFixedRows())
        {
            return new Range(0, cell.GetFixedRows(), cell.GetColumns().GetCount() - 1, cell.GetRows().GetCount() - 1);
        }
        return Range.Empty;
    }
}
