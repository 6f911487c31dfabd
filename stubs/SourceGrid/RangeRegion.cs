// Stand-in for the SourceGrid.RangeRegion class of the grid library (not served for this
// project), written from the calls made by 002_DriverInstaller.
using System.Collections.Generic;

namespace SourceGrid
{
    /// <summary>
    /// A set of cells kept as ranges that do not overlap. Adding or removing cells raises Changed
    /// with the region that was added or removed.
    /// </summary>
    public class RangeRegion
    {
        private List<Range> m_ranges = new List<Range>();

        public event RangeHandler Changed;

        public RangeRegion()
        {
        }

        public RangeRegion(Range range)
        {
            if (!range.IsEmpty())
                m_ranges.Add(range);
        }

        public RangeRegion(RangeRegion other)
        {
            m_ranges.AddRange(other.m_ranges);
        }

        public bool IsNotEmpty()
        {
            return m_ranges.Count > 0;
        }

        public bool Contains(Position position)
        {
            foreach (Range range in m_ranges)
            {
                if (range.Contains(position))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when every cell of the range is in the region.
        /// </summary>
        public bool Contains(Range range)
        {
            if (range.IsEmpty())
                return false;
            List<Range> rest = new List<Range>();
            rest.Add(range);
            foreach (Range own in m_ranges)
                rest = Subtract(rest, own);
            return rest.Count == 0;
        }

        public bool ContainsRow(int row)
        {
            foreach (Range range in m_ranges)
            {
                if (row >= range.Start.Row && row <= range.End.Row)
                    return true;
            }
            return false;
        }

        public bool ContainsColumn(int column)
        {
            foreach (Range range in m_ranges)
            {
                if (column >= range.Start.Column && column <= range.End.Column)
                    return true;
            }
            return false;
        }

        public bool IntersectsWith(Range range)
        {
            foreach (Range own in m_ranges)
            {
                if (own.IntersectsWith(range))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The indexes of the rows that hold at least one cell of the region, in ascending order,
        /// each once.
        /// </summary>
        public int[] GetRowsIndex()
        {
            SortedDictionary<int, bool> rows = new SortedDictionary<int, bool>();
            foreach (Range range in m_ranges)
            {
                for (int row = range.Start.Row; row <= range.End.Row; row++)
                    rows[row] = true;
            }
            int[] result = new int[rows.Count];
            rows.Keys.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Adds the cells of the range that are not in the region yet.
        /// </summary>
        public void Union(Range range)
        {
            if (range.IsEmpty())
                return;
            List<Range> added = new List<Range>();
            added.Add(range);
            foreach (Range own in m_ranges)
                added = Subtract(added, own);
            if (added.Count == 0)
                return;
            m_ranges.AddRange(added);
            RangeRegion addedRegion = new RangeRegion();
            addedRegion.m_ranges.AddRange(added);
            OnChanged(new RangeChangedArgs(null, addedRegion));
        }

        /// <summary>
        /// Removes the cells of the range from the region.
        /// </summary>
        public void Remove(Range range)
        {
            if (range.IsEmpty() || !IntersectsWith(range))
                return;
            m_ranges = Subtract(m_ranges, range);
            OnChanged(new RangeChangedArgs(new RangeRegion(range), null));
        }

        public void Clear()
        {
            if (m_ranges.Count == 0)
                return;
            RangeRegion removed = new RangeRegion(this);
            m_ranges.Clear();
            OnChanged(new RangeChangedArgs(removed, null));
        }

        private void OnChanged(RangeChangedArgs e)
        {
            if (Changed != null)
                Changed(this, e);
        }

        /// <summary>
        /// The parts of the ranges outside cut: each range that overlaps it is split into up to
        /// four pieces (above, below, left and right of the overlap).
        /// </summary>
        private static List<Range> Subtract(List<Range> ranges, Range cut)
        {
            List<Range> result = new List<Range>();
            foreach (Range range in ranges)
            {
                if (!range.IntersectsWith(cut))
                {
                    result.Add(range);
                    continue;
                }
                Range overlap = range.Intersect(cut);
                if (range.Start.Row < overlap.Start.Row)
                    result.Add(new Range(range.Start.Column, range.Start.Row, range.End.Column, overlap.Start.Row - 1));
                if (range.End.Row > overlap.End.Row)
                    result.Add(new Range(range.Start.Column, overlap.End.Row + 1, range.End.Column, range.End.Row));
                if (range.Start.Column < overlap.Start.Column)
                    result.Add(new Range(range.Start.Column, overlap.Start.Row, overlap.Start.Column - 1, overlap.End.Row));
                if (range.End.Column > overlap.End.Column)
                    result.Add(new Range(overlap.End.Column + 1, overlap.Start.Row, range.End.Column, overlap.End.Row));
            }
            return result;
        }
    }
}
