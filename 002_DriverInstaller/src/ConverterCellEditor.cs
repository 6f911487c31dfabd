using System;
using System.Windows.Forms;

/// <summary>
/// Edits a cell value as text in a text box: the text is shown through the editor's formatter
/// and parsed back to the value type by its type converter.
/// </summary>
public class ConverterCellEditor : EditorBase2
{
    public ConverterCellEditor(Type type)
        : base(type)
    {
    }

    protected override Control CreateControl()
    {
        TextBox textBox = new TextBox();
        textBox.BorderStyle = BorderStyle.None;
        return textBox;
    }

    private TextBox GetTextBox()
    {
        return (TextBox)Control();
    }

    /// <summary>
    /// The text of the box converted to the value type; throws when the text is not valid.
    /// </summary>
    public override object GetEditedValue()
    {
        return ObjectToValue(GetTextBox().Text);
    }

    public override void SetEditedValue(object value)
    {
        GetTextBox().Text = GetDisplayValue(value);
        GetTextBox().SelectAll();
    }

    /// <summary>
    /// A character typed on the cell replaces its text, and the caret goes after it.
    /// </summary>
    protected override void ProcessKeyChar(char key)
    {
        GetTextBox().Text = key.ToString();
        GetTextBox().SelectionStart = GetTextBox().TextLength;
    }
}
