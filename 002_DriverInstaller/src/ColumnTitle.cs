using System;
using System.Windows.Forms;

/// <summary>
/// The title of a grid column and the width it needs: the text measured in the header font
/// plus the header margins, and never less than the smallest column width.
/// </summary>
public sealed class ColumnTitle
{
    /// <summary>
    /// Smallest width of a column, so a column stays usable when its title is short or missing.
    /// </summary>
    private const int MinimumWidth = 120;
    /// <summary>
    /// Space left and right of the text in a header cell.
    /// </summary>
    private const int Margin = 8;

    private string m_text;
    private int m_textWidth;

    private ColumnTitle(string text, int textWidth)
    {
        m_text = text;
        m_textWidth = textWidth;
    }

    public static ColumnTitle FromText(string text)
    {
        int width = TextRenderer.MeasureText(text ?? string.Empty, Control.DefaultFont).Width + 2 * Margin;
        return new ColumnTitle(text, Math.Max(width, MinimumWidth));
    }

    public string Text
    {
        get { return m_text; }
    }

    public int TextWidth
    {
        get { return m_textWidth; }
    }
}
