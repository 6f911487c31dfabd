// Stand-in for the SourceGrid.Position struct of the grid library (not served for this project),
// written from the calls made by 002_DriverInstaller.
namespace SourceGrid
{
    /// <summary>
    /// Position of a cell in a grid: its row and its column.
    /// </summary>
    public struct Position
    {
        /// <summary>
        /// No cell: row and column -1.
        /// </summary>
        public static readonly Position Empty = new Position(-1, -1);

        private int m_row;
        private int m_column;

        public Position(int row, int column)
        {
            m_row = row;
            m_column = column;
        }

        public int Row
        {
            get { return m_row; }
        }

        public int Column
        {
            get { return m_column; }
        }

        public static bool operator ==(Position a, Position b)
        {
            return a.m_row == b.m_row && a.m_column == b.m_column;
        }

        public static bool operator !=(Position a, Position b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Position && (Position)obj == this;
        }

        public override int GetHashCode()
        {
            return (m_row << 16) ^ m_column;
        }

        public override string ToString()
        {
            return m_row.ToString() + ";" + m_column.ToString();
        }
    }
}
