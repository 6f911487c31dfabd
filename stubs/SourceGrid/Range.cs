// Stand-in for the SourceGrid.Range struct of the grid library (not served for this project),
// written from the calls made by 002_DriverInstaller.
using System;

namespace SourceGrid
{
    /// <summary>
    /// A rectangle of cells from a start position to an end position, both included.
    /// </summary>
    public struct Range
    {
        /// <summary>
        /// No cell: both corners are Position.Empty.
        /// </summary>
        public static readonly Range Empty = new Range(Position.Empty, Position.Empty);

        private Position m_start;
        private Position m_end;

        /// <summary>
        /// Columns come first: 3 columns and rows 1 to 4 are Range(0, 1, 2, 4). The corners are
        /// put in order, so the start is always the upper left cell.
        /// </summary>
        public Range(int startColumn, int startRow, int endColumn, int endRow)
        {
            m_start = new Position(Math.Min(startRow, endRow), Math.Min(startColumn, endColumn));
            m_end = new Position(Math.Max(startRow, endRow), Math.Max(startColumn, endColumn));
        }

        internal Range(Position start, Position end)
        {
            m_start = start;
            m_end = end;
        }

        /// <summary>
        /// The range of the given number of rows and columns starting at start.
        /// </summary>
        public static Range From(Position start, int rows, int columns)
        {
            if (rows <= 0 || columns <= 0)
                return Empty;
            return new Range(start, new Position(start.Row + rows - 1, start.Column + columns - 1));
        }

        internal static Range Union(Range a, Range b)
        {
            if (a.IsEmpty())
                return b;
            if (b.IsEmpty())
                return a;
            return new Range(Math.Min(a.m_start.Column, b.m_start.Column), Math.Min(a.m_start.Row, b.m_start.Row),
                Math.Max(a.m_end.Column, b.m_end.Column), Math.Max(a.m_end.Row, b.m_end.Row));
        }

        /// <summary>
        /// The upper left cell.
        /// </summary>
        public Position GetStart()
        {
            return m_start;
        }

        internal Position Start
        {
            get { return m_start; }
        }

        internal Position End
        {
            get { return m_end; }
        }

        public int RowSpan
        {
            get { return IsEmpty() ? 0 : m_end.Row - m_start.Row + 1; }
        }

        public int ColumnSpan
        {
            get { return IsEmpty() ? 0 : m_end.Column - m_start.Column + 1; }
        }

        public bool IsEmpty()
        {
            return m_start == Position.Empty || m_end == Position.Empty;
        }

        public bool Contains(Position position)
        {
            return !IsEmpty() && position.Row >= m_start.Row && position.Row <= m_end.Row
                && position.Column >= m_start.Column && position.Column <= m_end.Column;
        }

        internal bool Contains(Range range)
        {
            return !range.IsEmpty() && Contains(range.m_start) && Contains(range.m_end);
        }

        public bool IntersectsWith(Range range)
        {
            return !IsEmpty() && !range.IsEmpty()
                && range.m_start.Row <= m_end.Row && range.m_end.Row >= m_start.Row
                && range.m_start.Column <= m_end.Column && range.m_end.Column >= m_start.Column;
        }

        internal Range Intersect(Range range)
        {
            if (!IntersectsWith(range))
                return Empty;
            return new Range(Math.Max(m_start.Column, range.m_start.Column), Math.Max(m_start.Row, range.m_start.Row),
                Math.Min(m_end.Column, range.m_end.Column), Math.Min(m_end.Row, range.m_end.Row));
        }

        public static bool operator ==(Range a, Range b)
        {
            return a.m_start == b.m_start && a.m_end == b.m_end;
        }

        public static bool operator !=(Range a, Range b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Range && (Range)obj == this;
        }

        public override int GetHashCode()
        {
            return m_start.GetHashCode() ^ (m_end.GetHashCode() << 1);
        }

        public override string ToString()
        {
            return m_start.ToString() + " to " + m_end.ToString();
        }
    }
}
