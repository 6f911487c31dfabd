// Stand-in for SourceGrid.Cells.ColumnHeader of the grid library (not served for this project),
// written from the calls made by 002_DriverInstaller.
using System;

namespace SourceGrid.Cells
{
    /// <summary>
    /// The header cell of a column: drawn as a header, and with automatic sorting a click on it
    /// sorts the rows below the fixed rows by the text of that column, alternately ascending and
    /// descending.
    /// </summary>
    public class ColumnHeader : GridBase
    {
        private static readonly SortController SortOnClick = new SortController();

        private bool m_automaticSortEnabled = true;
        private bool m_sortedAscending;

        public ColumnHeader(object value)
            : base(value)
        {
            SetView(Views.Header.Default);
            AddController(SortOnClick);
        }

        public bool AutomaticSortEnabled
        {
            get { return m_automaticSortEnabled; }
            set { m_automaticSortEnabled = value; }
        }

        /// <summary>
        /// Sorts the rows of the grid by this column when the header is clicked.
        /// </summary>
        private sealed class SortController : ItemPanelBase
        {
            public override void OnClick(GridCellContext sender, EventArgs e)
            {
                base.OnClick(sender, e);
                ColumnHeader header = sender.cell as ColumnHeader;
                Grid grid = sender.grid as Grid;
                if (header == null || grid == null || !header.AutomaticSortEnabled)
                    return;
                header.m_sortedAscending = !header.m_sortedAscending;
                grid.SortRows(sender.position.Column, header.m_sortedAscending);
            }
        }
    }
}
