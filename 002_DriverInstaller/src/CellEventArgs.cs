/*
 * Event data that carries the grid, the cell and the range of a cell event; the cell and range can
 * be replaced after construction, while the grid stays fixed.
 */
using System;

public sealed class CellEventArgs : EventArgs
{
    private GridCell m_Grid;
    private Cell2 m_Cell;
    private SourceGrid.Range m_Range;

    public CellEventArgs(GridCell grid, Cell2 cell, SourceGrid.Range range)
    {
        m_Grid = grid;
        m_Cell = cell;
        m_Range = range;
    }

    public GridCell Grid() { return m_Grid; }

    public Cell2 Cell() { return m_Cell; }

    public void SetCell(Cell2 value) { m_Cell = value; }

    public SourceGrid.Range Range() { return m_Range; }

    public void SetRange(SourceGrid.Range value) { m_Range = value; }
}
