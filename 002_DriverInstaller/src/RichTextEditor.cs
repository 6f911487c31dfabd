using System.Windows.Forms;
using DevAge.Windows.Forms;
using SourceGrid.Cells.Models;
using SourceGrid.Cells.Views;

public sealed class RichTextEditor : GridBase
{
    /// <summary>
    /// Starts with no initial value.
    /// </summary>
    public RichTextEditor() : this(null)
    {
    }

    public RichTextEditor(DevAge.Windows.Forms.RichText value) : base(value)
    {
        this.SetView(new SourceGrid.Cells.Views.RichTextBox());
        this.GetModel().gbq(new SourceGrid.Cells.Models.RichTextBox());
        // View, model, controller and editor are all set to rich-text parts so that editing and
        // drawing agree.
        this.AddController(r.abp);
        this.SetEditor(new kc());
    }

    private SourceGrid.Cells.Models.RichTextBox GetRichTextModel()
    {
        // Finds the rich-text model part among the cell's models; every selection helper below
        // goes through it.
        return (SourceGrid.Cells.Models.RichTextBox) this.GetModel().FindModel(typeof(SourceGrid.Cells.Models.RichTextBox));
    }

    public System.Drawing.Font GetSelectionFont2()
    {
        return GetRichTextModel().GetSelectionFont(bql());
    }

    public void SetSelectionFont2(System.Drawing.Font font)
    {
        GetRichTextModel().SetSelectionFont(bql(), font);
    }

    public System.Drawing.Color GetSelectionColor2()
    {
        return GetRichTextModel().GetSelectionColor(bql());
    }

    public void SetSelectionColor2(System.Drawing.Color color)
    {
        GetRichTextModel().SetSelectionColor(bql(), color);
    }

    public int GetSelectionCharOffset2()
    {
        return GetRichTextModel().GetSelectionCharOffset(bql());
    }

    public void SetSelectionCharOffset2(int value)
    {
        GetRichTextModel().SetSelectionCharOffset(bql(), value);
    }

    public System.Windows.Forms.HorizontalAlignment GetSelectionAlignment2()
    {
        return GetRichTextModel().GetSelectionAlignment(bql());
    }

    public void SetSelectionAlignment2(System.Windows.Forms.HorizontalAlignment value)
    {
        GetRichTextModel().SetSelectionAlignment(bql(), value);
    }

    public void ToggleBold()
    {
        // XOR flips only the bold bit and keeps the other style flags; for example Bold|Italic
        // becomes Italic.
        SetSelectionFont2(new System.Drawing.Font(GetSelectionFont2(), GetSelectionFont2().Style ^  System.Drawing.FontStyle.Bold));
    }

    public void ToggleItalic()
    {
        SetSelectionFont2(new System.Drawing.Font(GetSelectionFont2(), GetSelectionFont2().Style ^ System.Drawing.FontStyle.Italic));
    }

    public void ToggleUnderline()
    {
        SetSelectionFont2(new System.Drawing.Font(GetSelectionFont2(), GetSelectionFont2().Style ^ System.Drawing.FontStyle.Underline));
    }

    public void InsertText(string text)
    {
        GetRichTextModel().InsertString(bql(), text);
    }

    public void SetSuperscript()
    {
        GetRichTextModel().SetSelectionEffect(bql(), nj.Superscript);
    }

    public void SetNormalEffect()
    {
        GetRichTextModel().SetSelectionEffect(bql(), nj.Normal);
    }

    public void SetSubscript()
    {
        GetRichTextModel().SetSelectionEffect(bql(), nj.Subscript);
    }

    /// <summary>
    /// Same effect as SetNormalEffect.
    /// </summary>
    public void ResetEffect()
    {
        GetRichTextModel().SetSelectionEffect(bql(), nj.Normal);
    }
}
