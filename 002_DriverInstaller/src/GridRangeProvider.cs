/*
 * Hands back the display range that a grid cell already holds.
 */
using System;

public sealed class GridRangeProvider : GridCellBase {
	public GridRangeProvider() {}
	public SourceGrid.Range GetRange(GridCell pCell) {
		return pCell.DisplayRange;
	}
}
