// Stand-in for the DevAge.Drawing types of the grid library's drawing part (not served for this
// project), written from the calls made by 002_DriverInstaller.
using System;
using System.Drawing;

namespace DevAge.Drawing
{
    /// <summary>
    /// Where a visual element sits inside its area: the distance from each side, NaN where the
    /// element is not tied to that side (it then keeps its own size). The two flags center it
    /// horizontally or vertically instead.
    /// </summary>
    public class AnchorArea
    {
        private float m_left;
        private float m_top;
        private float m_right;
        private float m_bottom;
        private bool m_alignCenter;
        private bool m_alignMiddle;

        public AnchorArea(float left, float top, float right, float bottom, bool alignCenter, bool alignMiddle)
        {
            m_left = left;
            m_top = top;
            m_right = right;
            m_bottom = bottom;
            m_alignCenter = alignCenter;
            m_alignMiddle = alignMiddle;
        }

        /// <summary>
        /// The rectangle of an element of the given size inside area.
        /// </summary>
        internal RectangleF GetBounds(RectangleF area, SizeF size)
        {
            float x, width, y, height;
            Place(area.Left, area.Width, m_left, m_right, m_alignCenter, size.Width, out x, out width);
            Place(area.Top, area.Height, m_top, m_bottom, m_alignMiddle, size.Height, out y, out height);
            return new RectangleF(x, y, width, height);
        }

        private static void Place(float start, float length, float near, float far, bool center, float size, out float position, out float extent)
        {
            bool hasNear = !float.IsNaN(near);
            bool hasFar = !float.IsNaN(far);
            if (hasNear && hasFar)
            {
                position = start + near;
                extent = Math.Max(0f, length - near - far);
            }
            else if (hasNear)
            {
                position = start + near;
                extent = size;
            }
            else if (hasFar)
            {
                position = start + length - far - size;
                extent = size;
            }
            else
            {
                position = center ? start + (length - size) / 2f : start;
                extent = size;
            }
        }
    }

    /// <summary>
    /// Border of an editor control.
    /// </summary>
    public enum BorderStyle
    {
        None
    }

    /// <summary>
    /// Look of a button element: normal, under the mouse, or pressed.
    /// </summary>
    public enum ButtonStyle
    {
        Normal,
        Hot,
        Pressed
    }

    /// <summary>
    /// Alignment of a text or an image inside a cell.
    /// </summary>
    public enum ContentAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    /// <summary>
    /// Space kept free inside a cell on each side.
    /// </summary>
    public struct Padding
    {
        private float m_left;
        private float m_top;
        private float m_right;
        private float m_bottom;

        public Padding(float left, float top, float right, float bottom)
        {
            m_left = left;
            m_top = top;
            m_right = right;
            m_bottom = bottom;
        }

        /// <summary>
        /// The part of area left inside the padding.
        /// </summary>
        internal RectangleF Apply(RectangleF area)
        {
            return new RectangleF(area.Left + m_left, area.Top + m_top,
                Math.Max(0f, area.Width - m_left - m_right), Math.Max(0f, area.Height - m_top - m_bottom));
        }

        internal SizeF Grow(SizeF size)
        {
            return new SizeF(size.Width + m_left + m_right, size.Height + m_top + m_bottom);
        }
    }

    /// <summary>
    /// A border drawn around a cell: a colour and a width for all four sides.
    /// </summary>
    public struct RectangleBorder : IBorder
    {
        /// <summary>
        /// A black border one pixel wide.
        /// </summary>
        public static readonly RectangleBorder RectangleBlack1Width = new RectangleBorder(Color.Black, 1);

        private Color m_color;
        private int m_width;

        internal RectangleBorder(Color color, int width)
        {
            m_color = color;
            m_width = width;
        }

        internal void Draw(Graphics graphics, Rectangle area)
        {
            if (m_width <= 0)
                return;
            using (Pen pen = new Pen(m_color, m_width))
            {
                pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                graphics.DrawRectangle(pen, area.X, area.Y, area.Width - 1, area.Height - 1);
            }
        }
    }
}

namespace DevAge.Drawing.VisualElements
{
    using System.Windows.Forms;

    /// <summary>
    /// The drop-down arrow button drawn inside a cell, placed by its anchor area and drawn in
    /// its style (normal, hot or pressed).
    /// </summary>
    public class DropDownButtonThemed : IDropDownButton
    {
        private AnchorArea m_anchorArea;
        private ButtonStyle m_style = ButtonStyle.Normal;

        public DropDownButtonThemed()
        {
        }

        public void SetAnchorArea(AnchorArea anchorArea)
        {
            m_anchorArea = anchorArea;
        }

        public void SetStyle(ButtonStyle style)
        {
            m_style = style;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The place of the button in the cell area: as wide as a scroll bar arrow, anchored as
        /// set (at the left and full height when no anchor is set).
        /// </summary>
        internal RectangleF GetBounds(RectangleF area)
        {
            SizeF size = new SizeF(SystemInformation.VerticalScrollBarWidth, area.Height);
            if (m_anchorArea == null)
                return new RectangleF(area.Location, size);
            return m_anchorArea.GetBounds(area, size);
        }

        internal void Draw(Graphics graphics, RectangleF area)
        {
            Rectangle bounds = Rectangle.Round(GetBounds(area));
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;
            ControlPaint.DrawComboButton(graphics, bounds, m_style == ButtonStyle.Pressed ? ButtonState.Pushed : ButtonState.Normal);
            if (m_style == ButtonStyle.Hot)
            {
                using (Pen pen = new Pen(SystemColors.Highlight))
                    graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            }
        }
    }
}
