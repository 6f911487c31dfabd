// Stand-in for the SourceGrid.Cells.Views classes of the grid library (not served for this
// project), written from the calls made by 002_DriverInstaller. The views are the project's
// CellView: they draw a cell from its context (value, editor, grid font).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevAge.Drawing.VisualElements;

namespace SourceGrid.Cells.Views
{
    /// <summary>
    /// The plain cell look: background, the display text of the cell and an optional border.
    /// Derived views add elements (GetViewElements) or draw another background.
    /// </summary>
    public class Cell : CellView, ICloneable
    {
        /// <summary>
        /// Shared default instance.
        /// </summary>
        public static readonly Cell Default = new Cell();

        private Color m_foreColor = Color.Empty;
        private DevAge.Drawing.Padding m_padding = new DevAge.Drawing.Padding(2f, 2f, 2f, 2f);
        private DevAge.Drawing.ContentAlignment m_textAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
        private DevAge.Drawing.ContentAlignment m_imageAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
        private IBorder m_border;
        private TextElement m_text;

        public Cell()
        {
            m_text = new TextElement();
        }

        /// <summary>
        /// Copies the look of other.
        /// </summary>
        public Cell(Cell other)
        {
            m_foreColor = other.m_foreColor;
            m_padding = other.m_padding;
            m_textAlignment = other.m_textAlignment;
            m_imageAlignment = other.m_imageAlignment;
            m_border = other.m_border;
            m_text = new TextElement();
        }

        public virtual object Clone()
        {
            return new Cell(this);
        }

        /// <summary>
        /// Text colour; Color.Empty draws in the window text colour.
        /// </summary>
        public override Color ForeColor
        {
            get { return m_foreColor.IsEmpty ? SystemColors.WindowText : m_foreColor; }
            set { m_foreColor = value; }
        }

        public override Color GetBackColor()
        {
            return DefaultBackColor();
        }

        public override Font GetFont()
        {
            return Control.DefaultFont;
        }

        public DevAge.Drawing.Padding Padding
        {
            get { return m_padding; }
            set { m_padding = value; }
        }

        public DevAge.Drawing.ContentAlignment TextAlignment
        {
            get { return m_textAlignment; }
            set { m_textAlignment = value; }
        }

        /// <summary>
        /// Alignment of the image of the cell; the cells of this program have no image.
        /// </summary>
        public DevAge.Drawing.ContentAlignment ImageAlignment
        {
            get { return m_imageAlignment; }
            set { m_imageAlignment = value; }
        }

        public override void SetBorder(IBorder border)
        {
            m_border = border;
        }

        /// <summary>
        /// The background colour of the view.
        /// </summary>
        protected virtual Color DefaultBackColor()
        {
            return SystemColors.Window;
        }

        /// <summary>
        /// Called before the cell is drawn, each time, so a view can adapt to the cell (for
        /// example to the mouse being over it).
        /// </summary>
        protected virtual void OnLayout(GridCellContext context)
        {
        }

        /// <summary>
        /// The elements drawn in the cell, in order: each takes its place and the next ones share
        /// what is left. The plain cell has one, its text.
        /// </summary>
        protected virtual IEnumerable<ViewElement> GetViewElements()
        {
            yield return m_text;
        }

        /// <summary>
        /// The text of the cell as it is drawn.
        /// </summary>
        protected virtual string GetDisplayText(GridCellContext context)
        {
            return context.GetDisplayText();
        }

        public override Size GetPrintingSize(GridCellContext context, Size available)
        {
            SizeF content = SizeF.Empty;
            foreach (ViewElement element in GetViewElements())
            {
                if (element is TextElement)
                {
                    Size text = TextRenderer.MeasureText(GetDisplayText(context) ?? string.Empty, GetFont());
                    content.Width += text.Width;
                    content.Height = Math.Max(content.Height, text.Height);
                }
                else if (element is DropDownButtonThemed)
                {
                    content.Width += SystemInformation.VerticalScrollBarWidth;
                }
            }
            SizeF size = m_padding.Grow(content);
            return new Size(Math.Min((int)Math.Ceiling(size.Width), available.Width), Math.Min((int)Math.Ceiling(size.Height), available.Height));
        }

        /// <summary>
        /// The colour of the text: the selection text colour on the selection background.
        /// </summary>
        protected virtual Color GetTextColor(bool selected)
        {
            return selected ? SystemColors.HighlightText : ForeColor;
        }

        /// <summary>
        /// Draws the background of the cell.
        /// </summary>
        protected virtual void DrawBackground(GridCellContext context, Graphics graphics, Rectangle area, bool selected)
        {
            Color back = selected ? SystemColors.Highlight : GetBackColor();
            using (SolidBrush brush = new SolidBrush(back))
                graphics.FillRectangle(brush, area);
        }

        internal override void DrawCell(GridCellContext context, Graphics graphics, Rectangle area, bool selected)
        {
            OnLayout(context);
            DrawBackground(context, graphics, area, selected);
            RectangleF content = m_padding.Apply(area);
            foreach (ViewElement element in GetViewElements())
            {
                DropDownButtonThemed button = element as DropDownButtonThemed;
                if (button != null)
                {
                    // The button takes its place and the other elements get the rest of the cell.
                    RectangleF bounds = button.GetBounds(area);
                    button.Draw(graphics, area);
                    if (bounds.Left > content.Left + content.Width / 2f)
                        content.Width = Math.Max(0f, bounds.Left - content.Left);
                    else
                    {
                        float right = content.Right;
                        content.X = bounds.Right;
                        content.Width = Math.Max(0f, right - content.X);
                    }
                }
                else if (element is TextElement)
                {
                    Color fore = GetTextColor(selected);
                    TextRenderer.DrawText(graphics, GetDisplayText(context) ?? string.Empty, GetFont(), Rectangle.Round(content), fore, ToTextFormat(m_textAlignment));
                }
            }
            if (m_border is DevAge.Drawing.RectangleBorder)
                ((DevAge.Drawing.RectangleBorder)m_border).Draw(graphics, area);
        }

        private static TextFormatFlags ToTextFormat(DevAge.Drawing.ContentAlignment alignment)
        {
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            switch (alignment)
            {
                case DevAge.Drawing.ContentAlignment.TopLeft: return flags | TextFormatFlags.Top | TextFormatFlags.Left;
                case DevAge.Drawing.ContentAlignment.TopCenter: return flags | TextFormatFlags.Top | TextFormatFlags.HorizontalCenter;
                case DevAge.Drawing.ContentAlignment.TopRight: return flags | TextFormatFlags.Top | TextFormatFlags.Right;
                case DevAge.Drawing.ContentAlignment.MiddleCenter: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
                case DevAge.Drawing.ContentAlignment.MiddleRight: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Right;
                case DevAge.Drawing.ContentAlignment.BottomLeft: return flags | TextFormatFlags.Bottom | TextFormatFlags.Left;
                case DevAge.Drawing.ContentAlignment.BottomCenter: return flags | TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                case DevAge.Drawing.ContentAlignment.BottomRight: return flags | TextFormatFlags.Bottom | TextFormatFlags.Right;
                default: return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Left;
            }
        }

        /// <summary>
        /// The text of the cell as an element of the view.
        /// </summary>
        private sealed class TextElement : ViewElement
        {
        }
    }

    /// <summary>
    /// A cell drawn as a push button.
    /// </summary>
    public class Button : Cell
    {
        public static new readonly Button Default = new Button();

        public Button()
        {
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
        }

        public Button(Button other)
            : base(other)
        {
        }

        public override object Clone()
        {
            return new Button(this);
        }

        protected override Color DefaultBackColor()
        {
            return SystemColors.Control;
        }

        protected override Color GetTextColor(bool selected)
        {
            return ForeColor;
        }

        protected override void DrawBackground(GridCellContext context, Graphics graphics, Rectangle area, bool selected)
        {
            using (SolidBrush brush = new SolidBrush(GetBackColor()))
                graphics.FillRectangle(brush, area);
            ControlPaint.DrawBorder3D(graphics, area, Border3DStyle.Raised);
            if (selected)
            {
                using (Pen pen = new Pen(SystemColors.Highlight, 2f))
                    graphics.DrawRectangle(pen, area.X + 1, area.Y + 1, area.Width - 3, area.Height - 3);
            }
        }
    }

    /// <summary>
    /// The look of a header cell: a raised grey cell with centered text.
    /// </summary>
    public class Header : Cell
    {
        public static new readonly Header Default = new Header();

        public Header()
        {
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
        }

        protected override Color DefaultBackColor()
        {
            return SystemColors.Control;
        }

        protected override Color GetTextColor(bool selected)
        {
            return ForeColor;
        }

        protected override void DrawBackground(GridCellContext context, Graphics graphics, Rectangle area, bool selected)
        {
            // A header shows its selection by a darker face.
            using (SolidBrush brush = new SolidBrush(selected ? SystemColors.ControlDark : GetBackColor()))
                graphics.FillRectangle(brush, area);
            ControlPaint.DrawBorder3D(graphics, area, Border3DStyle.RaisedInner);
        }
    }

    /// <summary>
    /// The look of a row header cell: a header with left aligned text.
    /// </summary>
    public class RowHeader : Header
    {
        public static new readonly RowHeader Default = new RowHeader();

        public RowHeader()
        {
            TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
        }
    }

    /// <summary>
    /// A cell whose value is rich text: it shows the text of the RTF.
    /// </summary>
    public class RichTextBox : Cell
    {
        public static new readonly RichTextBox Default = new RichTextBox();

        public RichTextBox()
        {
        }

        protected override string GetDisplayText(GridCellContext context)
        {
            DevAge.Windows.Forms.RichText value = context.GetValue() as DevAge.Windows.Forms.RichText;
            if (value == null)
                return base.GetDisplayText(context);
            return RichTextHelper.ExtractText(value);
        }
    }
}
