// Stand-in for the SourceGrid.Cells.Models types of the grid library (not served for this
// project), written from the calls made by 002_DriverInstaller. Models take the project's
// GridCellContext.
using System.Drawing;
using System.Windows.Forms;

namespace SourceGrid.Cells.Models
{
    /// <summary>
    /// Reads and writes the value of a cell.
    /// </summary>
    public interface IValueModel
    {
        object GetValue(GridCellContext context);
        void SetValue(GridCellContext context, object value);
    }

    /// <summary>
    /// Gives the tooltip text of a cell.
    /// </summary>
    public interface IToolTipText
    {
        string GetToolTipText(GridCellContext context);
    }

    /// <summary>
    /// Formatting of a rich text cell. While the cell is edited in a rich text control the
    /// formatting applies to the selection of that control; otherwise it applies to the whole
    /// text of the cell value and the value is stored again.
    /// </summary>
    public class RichTextBox
    {
        public RichTextBox()
        {
        }

        public Font GetSelectionFont(GridCellContext context)
        {
            using (Target target = new Target(context))
                return target.Box.SelectionFont;
        }

        public void SetSelectionFont(GridCellContext context, Font font)
        {
            using (Target target = new Target(context))
            {
                target.Box.SelectionFont = font;
                target.Store();
            }
        }

        public Color GetSelectionColor(GridCellContext context)
        {
            using (Target target = new Target(context))
                return target.Box.SelectionColor;
        }

        public void SetSelectionColor(GridCellContext context, Color color)
        {
            using (Target target = new Target(context))
            {
                target.Box.SelectionColor = color;
                target.Store();
            }
        }

        public int GetSelectionCharOffset(GridCellContext context)
        {
            using (Target target = new Target(context))
                return target.Box.SelectionCharOffset;
        }

        public void SetSelectionCharOffset(GridCellContext context, int offset)
        {
            using (Target target = new Target(context))
            {
                target.Box.SelectionCharOffset = offset;
                target.Store();
            }
        }

        public HorizontalAlignment GetSelectionAlignment(GridCellContext context)
        {
            using (Target target = new Target(context))
                return target.Box.SelectionAlignment;
        }

        public void SetSelectionAlignment(GridCellContext context, HorizontalAlignment alignment)
        {
            using (Target target = new Target(context))
            {
                target.Box.SelectionAlignment = alignment;
                target.Store();
            }
        }

        /// <summary>
        /// Superscript and subscript raise or lower the characters by a third of the font height.
        /// </summary>
        public void SetSelectionEffect(GridCellContext context, TextEffect effect)
        {
            using (Target target = new Target(context))
            {
                Font font = target.Box.SelectionFont ?? target.Box.Font;
                int shift = font.Height / 3;
                if (effect == TextEffect.Superscript)
                    target.Box.SelectionCharOffset = shift;
                else if (effect == TextEffect.Subscript)
                    target.Box.SelectionCharOffset = -shift;
                else
                    target.Box.SelectionCharOffset = 0;
                target.Store();
            }
        }

        /// <summary>
        /// Replaces the selection by text (at the end of the value when the cell is not edited).
        /// </summary>
        public void InsertString(GridCellContext context, string text)
        {
            using (Target target = new Target(context))
            {
                if (!target.IsEditing)
                    target.Box.Select(target.Box.TextLength, 0);
                target.Box.SelectedText = text;
                target.Store();
            }
        }

        /// <summary>
        /// The rich text control the formatting goes to: the editing control of the cell, or a
        /// hidden one loaded with the cell value.
        /// </summary>
        private sealed class Target : System.IDisposable
        {
            private GridCellContext m_context;
            private System.Windows.Forms.RichTextBox m_box;
            private bool m_editing;

            public Target(GridCellContext context)
            {
                m_context = context;
                EditorBase2 editor = context.cell == null ? null : context.cell.GetEditor() as EditorBase2;
                if (editor != null && context.IsEditing() && editor.Control() is System.Windows.Forms.RichTextBox)
                {
                    m_box = (System.Windows.Forms.RichTextBox)editor.Control();
                    m_editing = true;
                    return;
                }
                m_box = new System.Windows.Forms.RichTextBox();
                DevAge.Windows.Forms.RichText value = context.GetValue() as DevAge.Windows.Forms.RichText;
                if (value != null && value.Rtf != null)
                    m_box.Rtf = value.Rtf;
                else if (context.GetValue() != null)
                    m_box.Text = context.GetValue().ToString();
                m_box.SelectAll();
            }

            public System.Windows.Forms.RichTextBox Box
            {
                get { return m_box; }
            }

            public bool IsEditing
            {
                get { return m_editing; }
            }

            /// <summary>
            /// Writes the formatted text back to the cell when it is not being edited.
            /// </summary>
            public void Store()
            {
                if (!m_editing)
                    m_context.SetValue(new DevAge.Windows.Forms.RichText(m_box.Rtf));
            }

            public void Dispose()
            {
                if (!m_editing)
                    m_box.Dispose();
            }
        }
    }
}
