// Stand-in for the SourceGrid.Cells.Controllers classes of the grid library (not served for this
// project), written from the calls made by 002_DriverInstaller. The controllers are the project's
// cell controllers (ItemPanelBase): the grid passes them the events of the cells they are added to.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SourceGrid.Cells.Controllers
{
    /// <summary>
    /// Makes a cell act as a button: a click on it, or Space or Enter while it has the focus,
    /// raises Executed with the context of the cell (boxed) as sender.
    /// </summary>
    public class Button : ItemPanelBase
    {
        public event EventHandler Executed;

        public Button()
        {
        }

        public override void OnClick(GridCellContext sender, EventArgs e)
        {
            base.OnClick(sender, e);
            OnExecuted(sender);
        }

        public override void OnKeyDown(GridCellContext sender, KeyEventArgs e)
        {
            base.OnKeyDown(sender, e);
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
            {
                OnExecuted(sender);
                e.Handled = true;
            }
        }

        protected virtual void OnExecuted(GridCellContext sender)
        {
            if (Executed != null)
                Executed(sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Shows the tooltip text of a GridBase cell while the mouse is over it, in the tooltip of
    /// the grid.
    /// </summary>
    public class ToolTipText : ItemPanelBase
    {
        private bool m_isBalloon;

        public ToolTipText()
        {
        }

        public bool IsBalloon
        {
            get { return m_isBalloon; }
            set { m_isBalloon = value; }
        }

        public override void OnMouseEnter(GridCellContext sender, EventArgs e)
        {
            base.OnMouseEnter(sender, e);
            GridBase cell = sender.cell as GridBase;
            if (cell == null || string.IsNullOrEmpty(cell.ToolTipText))
                return;
            sender.grid.GetToolTip().IsBalloon = m_isBalloon;
            sender.grid.SetToolTipText(cell.ToolTipText);
        }

        public override void OnMouseLeave(GridCellContext sender, EventArgs e)
        {
            base.OnMouseLeave(sender, e);
            sender.grid.SetToolTipText(null);
        }
    }

    /// <summary>
    /// Lets the user resize the row of a cell by dragging its bottom edge, and with ResizeBoth
    /// also the column by dragging its right edge. The shared instances keep the drag that is
    /// under way, as there is one mouse.
    /// </summary>
    public class Resizable : ItemPanelBase
    {
        public static readonly Resizable ResizeHeight = new Resizable(false);
        public static readonly Resizable ResizeBoth = new Resizable(true);

        /// <summary>
        /// Distance from an edge, in pixels, at which the edge can be grabbed.
        /// </summary>
        private const int EdgeWidth = 3;
        /// <summary>
        /// Smallest size a row or column can be dragged to.
        /// </summary>
        private const int MinimumSize = 4;

        private bool m_resizeWidth;
        private bool m_draggingHeight;
        private bool m_draggingWidth;

        private Resizable(bool resizeWidth)
        {
            m_resizeWidth = resizeWidth;
        }

        public override void OnMouseDown(GridCellContext sender, MouseEventArgs e)
        {
            base.OnMouseDown(sender, e);
            if (e.Button != MouseButtons.Left)
                return;
            Rectangle bounds = sender.grid.RangeToRectangle(sender.GetRange());
            m_draggingHeight = NearBottom(bounds, e.Location);
            m_draggingWidth = !m_draggingHeight && NearRight(bounds, e.Location);
        }

        public override void OnMouseMove(GridCellContext sender, MouseEventArgs e)
        {
            base.OnMouseMove(sender, e);
            Rectangle bounds = sender.grid.RangeToRectangle(sender.GetRange());
            Grid grid = sender.grid as Grid;
            if ((m_draggingHeight || m_draggingWidth) && grid != null)
            {
                Range range = sender.GetRange();
                if (m_draggingHeight)
                    grid.Rows[range.End.Row].Height = Math.Max(MinimumSize, e.Y - grid.RangeToRectangle(new Range(range.End, range.End)).Top);
                else
                    grid.Columns[range.End.Column].Width = Math.Max(MinimumSize, e.X - grid.RangeToRectangle(new Range(range.End, range.End)).Left);
                return;
            }
            if (NearBottom(bounds, e.Location))
                sender.grid.Cursor = Cursors.SizeNS;
            else if (NearRight(bounds, e.Location))
                sender.grid.Cursor = Cursors.SizeWE;
            else
                sender.grid.Cursor = Cursors.Default;
        }

        public override void OnMouseUp(GridCellContext sender, MouseEventArgs e)
        {
            base.OnMouseUp(sender, e);
            m_draggingHeight = false;
            m_draggingWidth = false;
        }

        public override void OnMouseLeave(GridCellContext sender, EventArgs e)
        {
            base.OnMouseLeave(sender, e);
            if (!m_draggingHeight && !m_draggingWidth)
                sender.grid.Cursor = Cursors.Default;
        }

        private bool NearBottom(Rectangle bounds, Point location)
        {
            return location.Y >= bounds.Bottom - EdgeWidth && location.Y <= bounds.Bottom;
        }

        private bool NearRight(Rectangle bounds, Point location)
        {
            return m_resizeWidth && location.X >= bounds.Right - EdgeWidth && location.X <= bounds.Right;
        }
    }
}
