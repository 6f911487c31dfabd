using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

/// <summary>
/// Editor that edits a cell with a control of the subclass's choice (CreateControl). A control
/// with a Value property (a date picker, a number box) holds the value there; any other control
/// holds it as text, converted by the editor's converter (SetConverter).
/// </summary>
public abstract class ControlEditorBase : EditorBase2
{
    protected ControlEditorBase()
        : base(typeof(object))
    {
    }

    private PropertyDescriptor GetValueProperty()
    {
        return TypeDescriptor.GetProperties(Control())["Value"];
    }

    /// <summary>
    /// The Value of the control, or its text read by the converter (the text itself when the
    /// converter can't read it).
    /// </summary>
    public override object GetEditedValue()
    {
        PropertyDescriptor valueProperty = GetValueProperty();
        if (valueProperty != null)
            return valueProperty.GetValue(Control());
        string text = Control().Text;
        TypeConverter converter = GetConverter();
        if (converter != null && converter.CanConvertFrom(typeof(string)))
            return converter.ConvertFromString(DesignContext.Empty, GetCultureInfo(), text);
        return text;
    }

    /// <summary>
    /// Puts the value in the control's Value, or as text. A control cannot always show no value
    /// (a date picker always holds a date), so null leaves the control as it is.
    /// </summary>
    public override void SetEditedValue(object value)
    {
        if (value == null)
            return;
        PropertyDescriptor valueProperty = GetValueProperty();
        TypeConverter converter = GetConverter();
        if (valueProperty != null)
        {
            if (!valueProperty.PropertyType.IsInstanceOfType(value) && converter != null && converter.CanConvertTo(valueProperty.PropertyType))
                value = converter.ConvertTo(DesignContext.Empty, GetCultureInfo(), value, valueProperty.PropertyType);
            valueProperty.SetValue(Control(), value);
            return;
        }
        if (converter != null && converter.CanConvertTo(typeof(string)))
            Control().Text = converter.ConvertToString(DesignContext.Empty, GetCultureInfo(), value);
        else
            Control().Text = value.ToString();
    }

    /// <summary>
    /// A character typed on the cell replaces the selected text of a text control; other controls
    /// are only given the focus, where the user goes on typing.
    /// </summary>
    protected override void ProcessKeyChar(char key)
    {
        TextBoxBase textBox = Control() as TextBoxBase;
        if (textBox != null)
            textBox.SelectedText = key.ToString();
        else
            Control().Focus();
    }
}

/// <summary>
/// Editor for values that have a UITypeEditor (images, colours, fonts, ...): the value is shown
/// as text with a button that opens the type editor.
/// </summary>
public class TypeEditorCell : EditorBase2
{
    public TypeEditorCell(Type type)
        : base(type)
    {
    }

    protected override Control CreateControl()
    {
        BinaryEditorControl control = new BinaryEditorControl();
        control.SetBorderStyle(DevAge.Drawing.BorderStyle.None);
        // The editor converts the values of the control, as it does those of the cell.
        control.SetFormatter(this);
        return control;
    }

    public BinaryEditorControl GetEditorControl()
    {
        return (BinaryEditorControl)Control();
    }

    public override object GetEditedValue()
    {
        return GetEditorControl().GetValue();
    }

    public override void SetEditedValue(object value)
    {
        GetEditorControl().SetValue(value);
        GetEditorControl().GetTextBox().SelectAll();
    }

    protected override void ProcessKeyChar(char key)
    {
        GetEditorControl().GetTextBox().SelectedText = key.ToString();
    }
}

/// <summary>
/// Editor that offers the standard values of the value type in a combo box; when they are
/// exclusive only they can be chosen, otherwise other text can be typed too.
/// </summary>
public class ListCellEditor : EditorBase2
{
    public ListCellEditor(Type type)
        : base(type)
    {
    }

    public ListCellEditor(Type type, ICollection standardValues, bool standardValuesExclusive)
        : base(type)
    {
        SetStandardValues(standardValues);
        SetStandardValuesExclusive(standardValuesExclusive);
    }

    protected override Control CreateControl()
    {
        ComboBox comboBox = new ComboBox();
        comboBox.FlatStyle = FlatStyle.Flat;
        return comboBox;
    }

    private ComboBox GetComboBox()
    {
        return (ComboBox)Control();
    }

    /// <summary>
    /// The chosen standard value, or the typed text converted to the value type.
    /// </summary>
    public override object GetEditedValue()
    {
        ComboBox comboBox = GetComboBox();
        if (comboBox.SelectedIndex >= 0 && GetStandardValues() != null)
            return GetStandardValue(comboBox.SelectedIndex);
        return ObjectToValue(comboBox.Text);
    }

    private object GetStandardValue(int index)
    {
        int i = 0;
        foreach (object value in GetStandardValues())
        {
            if (i++ == index)
                return value;
        }
        return null;
    }

    /// <summary>
    /// Fills the list with the standard values (they may have changed since the last edit) and
    /// shows the value.
    /// </summary>
    public override void SetEditedValue(object value)
    {
        ComboBox comboBox = GetComboBox();
        comboBox.DropDownStyle = IsStandardValuesExclusive() ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
        comboBox.Items.Clear();
        int selected = -1;
        if (GetStandardValues() != null)
        {
            foreach (object standard in GetStandardValues())
            {
                int index = comboBox.Items.Add(GetDisplay(standard));
                if (object.Equals(standard, value))
                    selected = index;
            }
        }
        comboBox.SelectedIndex = selected;
        if (selected < 0 && comboBox.DropDownStyle == ComboBoxStyle.DropDown)
            comboBox.Text = GetDisplayValue(value);
    }

    /// <summary>
    /// A typed character starts the text anew, or with exclusive values chooses the first value
    /// whose text starts with it.
    /// </summary>
    protected override void ProcessKeyChar(char key)
    {
        ComboBox comboBox = GetComboBox();
        if (comboBox.DropDownStyle == ComboBoxStyle.DropDownList)
        {
            int index = comboBox.FindString(key.ToString());
            if (index >= 0)
                comboBox.SelectedIndex = index;
            return;
        }
        comboBox.Text = key.ToString();
        comboBox.SelectionStart = comboBox.Text.Length;
    }
}

/// <summary>
/// Editor of rich text cells: a rich text box that holds the RTF of the value.
/// </summary>
public class RichTextBoxEditor : EditorBase2
{
    public RichTextBoxEditor()
        : base(typeof(DevAge.Windows.Forms.RichText))
    {
    }

    protected override Control CreateControl()
    {
        System.Windows.Forms.RichTextBox box = new System.Windows.Forms.RichTextBox();
        box.BorderStyle = System.Windows.Forms.BorderStyle.None;
        return box;
    }

    private System.Windows.Forms.RichTextBox GetBox()
    {
        return (System.Windows.Forms.RichTextBox)Control();
    }

    public override object GetEditedValue()
    {
        return new DevAge.Windows.Forms.RichText(GetBox().Rtf);
    }

    /// <summary>
    /// Rich text is loaded as RTF; any other value as plain text.
    /// </summary>
    public override void SetEditedValue(object value)
    {
        DevAge.Windows.Forms.RichText richText = value as DevAge.Windows.Forms.RichText;
        if (richText != null && richText.Rtf != null)
            GetBox().Rtf = richText.Rtf;
        else if (value != null)
            GetBox().Text = value.ToString();
        else
            GetBox().Clear();
        GetBox().SelectAll();
    }

    /// <summary>
    /// The text of rich text, without its formatting.
    /// </summary>
    public override string FormatValue(object value)
    {
        DevAge.Windows.Forms.RichText richText = value as DevAge.Windows.Forms.RichText;
        if (richText != null)
            return RichTextHelper.ExtractText(richText);
        return base.FormatValue(value);
    }

    protected override void ProcessKeyChar(char key)
    {
        GetBox().SelectedText = key.ToString();
    }
}

/// <summary>
/// Editing control of a value that has a UITypeEditor: a text box with the text of the value and
/// a button that opens the type editor. Text typed in the box is read by the formatter.
/// </summary>
[ToolboxItem(false)]
public class BinaryEditorControl : UserControl
{
    private TextBox textBox = new TextBox();
    private Button button = new Button();
    private ValueFormatter formatter;
    private UITypeEditor editor;
    private object value;

    public BinaryEditorControl()
    {
        button.Text = "...";
        button.Dock = DockStyle.Right;
        button.Width = 22;
        button.FlatStyle = FlatStyle.Flat;
        button.Click += delegate(object sender, EventArgs e) { OpenEditor(); };
        textBox.Dock = DockStyle.Fill;
        Controls.Add(textBox);
        Controls.Add(button);
    }

    /// <summary>
    /// Sets the border of the text box.
    /// </summary>
    public void SetBorderStyle(DevAge.Drawing.BorderStyle style)
    {
        textBox.BorderStyle = style == DevAge.Drawing.BorderStyle.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
    }

    /// <summary>
    /// Sets the formatter that shows the value as text and reads typed text.
    /// </summary>
    public void SetFormatter(ValueFormatter formatter)
    {
        this.formatter = formatter;
        ShowValue();
    }

    /// <summary>
    /// Sets the type editor opened by the button; without one the type editor of the
    /// formatter's value type is used.
    /// </summary>
    public void SetEditor(UITypeEditor editor)
    {
        this.editor = editor;
    }

    /// <summary>
    /// The text box of the control.
    /// </summary>
    public TextBox GetTextBox()
    {
        return textBox;
    }

    /// <summary>
    /// The value: the one last set or chosen in the type editor, or the typed text read by the
    /// formatter when the text was changed.
    /// </summary>
    public object GetValue()
    {
        if (textBox.Modified && formatter != null)
        {
            value = formatter.ObjectToValue(textBox.Text);
            textBox.Modified = false;
        }
        return value;
    }

    public void SetValue(object value)
    {
        this.value = value;
        ShowValue();
    }

    /// <summary>
    /// Shows the text of the value. A value that has no text form (an image) shows its type name
    /// and can only be changed with the type editor.
    /// </summary>
    private void ShowValue()
    {
        try
        {
            textBox.Text = formatter == null ? Convert.ToString(value) : formatter.GetDisplay(value);
            textBox.ReadOnly = false;
        }
        catch (Exception)
        {
            textBox.Text = Convert.ToString(value);
            textBox.ReadOnly = true;
        }
        textBox.Modified = false;
    }

    private UITypeEditor GetTypeEditor()
    {
        if (editor == null && formatter != null && formatter.GetValueType() != null)
            editor = (UITypeEditor)TypeDescriptor.GetEditor(formatter.GetValueType(), typeof(UITypeEditor));
        return editor;
    }

    /// <summary>
    /// Opens the type editor on the value and keeps what it returns.
    /// </summary>
    private void OpenEditor()
    {
        UITypeEditor typeEditor = GetTypeEditor();
        if (typeEditor == null)
            return;
        SetValue(typeEditor.EditValue(DesignContext.Empty, new EditorService(this), GetValue()));
    }

    /// <summary>
    /// The services a type editor asks for: it shows its forms as dialogs of the control and
    /// its drop-down controls in a borderless window below the control.
    /// </summary>
    private sealed class EditorService : IServiceProvider, IWindowsFormsEditorService
    {
        private Control owner;
        private Form dropDown;

        public EditorService(Control owner)
        {
            this.owner = owner;
        }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
        }

        public DialogResult ShowDialog(Form dialog)
        {
            return dialog.ShowDialog(owner);
        }

        public void DropDownControl(Control control)
        {
            dropDown = new Form();
            dropDown.FormBorderStyle = FormBorderStyle.None;
            dropDown.ShowInTaskbar = false;
            dropDown.StartPosition = FormStartPosition.Manual;
            dropDown.Location = owner.PointToScreen(new Point(0, owner.Height));
            dropDown.ClientSize = control.Size;
            control.Dock = DockStyle.Fill;
            dropDown.Controls.Add(control);
            // Clicking elsewhere closes the drop-down, as choosing a value does.
            dropDown.Deactivate += delegate(object sender, EventArgs e) { CloseDropDown(); };
            dropDown.ShowDialog(owner);
            dropDown.Controls.Remove(control);
            dropDown.Dispose();
            dropDown = null;
        }

        public void CloseDropDown()
        {
            if (dropDown != null)
                dropDown.Close();
        }
    }
}
