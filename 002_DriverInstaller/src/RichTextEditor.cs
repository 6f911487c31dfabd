/*
 * Grid cell that holds rich text and exposes selection formatting for it. The constructor
 * registers a RichTextBox model. Each getter and setter then finds that model and forwards the
 * call together with the current cell context, so they only work while the model stays registered.
 * The toggle methods read the selection font and write back a copy with one style bit flipped. The
 * effect methods set superscript, subscript or normal text on the current selection.
 */
using System.Windows.Forms;
using DevAge.Windows.Forms;
using SourceGrid.Cells.Models;
using SourceGrid.Cells.Views;

public sealed class RichTextEditor : GridBase
{
    /// <summary>
    /// Passes a null value to the main constructor, so the base class receives null.
    /// </summary>
    public RichTextEditor() : this(null)
    {
    }

    public RichTextEditor(DevAge.Windows.Forms.RichText value) : base(value)
    {
        this.SetView(new SourceGrid.Cells.Views.RichTextBox());
        this.GetModel().AddModel(new SourceGrid.Cells.Models.RichTextBox());
        this.AddController(RichTextControllers.Shortcuts);
        this.SetEditor(new RichTextBoxEditor());
    }

    private SourceGrid.Cells.Models.RichTextBox GetRichTextModel()
    {
        // Locates the model by its type, not by position. The cast relies on the RichTextBox model
        // that the constructor added.
        return (SourceGrid.Cells.Models.RichTextBox) this.GetModel().FindModel(typeof(SourceGrid.Cells.Models.RichTextBox));
    }

    public System.Drawing.Font GetSelectionFont()
    {
        return GetRichTextModel().GetSelectionFont(GetCellContext());
    }

    public void SetSelectionFont(System.Drawing.Font font)
    {
        GetRichTextModel().SetSelectionFont(GetCellContext(), font);
    }

    public System.Drawing.Color GetSelectionColor()
    {
        return GetRichTextModel().GetSelectionColor(GetCellContext());
    }

    public void SetSelectionColor(System.Drawing.Color color)
    {
        GetRichTextModel().SetSelectionColor(GetCellContext(), color);
    }

    public int GetSelectionCharOffset()
    {
        return GetRichTextModel().GetSelectionCharOffset(GetCellContext());
    }

    public void SetSelectionCharOffset(int value)
    {
        GetRichTextModel().SetSelectionCharOffset(GetCellContext(), value);
    }

    public System.Windows.Forms.HorizontalAlignment GetSelectionAlignment()
    {
        return GetRichTextModel().GetSelectionAlignment(GetCellContext());
    }

    public void SetSelectionAlignment(System.Windows.Forms.HorizontalAlignment value)
    {
        GetRichTextModel().SetSelectionAlignment(GetCellContext(), value);
    }

    public void ToggleBold()
    {
        // XOR flips only the bold bit and keeps the other style bits. For example, Bold|Italic
        // becomes Italic, and Italic becomes Bold|Italic.
        SetSelectionFont(new System.Drawing.Font(GetSelectionFont(), GetSelectionFont().Style ^  System.Drawing.FontStyle.Bold));
    }

    public void ToggleItalic()
    {
        SetSelectionFont(new System.Drawing.Font(GetSelectionFont(), GetSelectionFont().Style ^ System.Drawing.FontStyle.Italic));
    }

    public void ToggleUnderline()
    {
        SetSelectionFont(new System.Drawing.Font(GetSelectionFont(), GetSelectionFont().Style ^ System.Drawing.FontStyle.Underline));
    }

    public void InsertText(string text)
    {
        GetRichTextModel().InsertString(GetCellContext(), text);
    }

    public void SetSuperscript()
    {
        GetRichTextModel().SetSelectionEffect(GetCellContext(), TextEffect.Superscript);
    }

    public void SetNormalEffect()
    {
        GetRichTextModel().SetSelectionEffect(GetCellContext(), TextEffect.Normal);
    }

    public void SetSubscript()
    {
        GetRichTextModel().SetSelectionEffect(GetCellContext(), TextEffect.Subscript);
    }

    /// <summary>
    /// Sets the Normal effect, which is the same call that SetNormalEffect makes.
    /// </summary>
    public void ResetEffect()
    {
        GetRichTextModel().SetSelectionEffect(GetCellContext(), TextEffect.Normal);
    }
}
