/// <summary>
/// A part of a cell view that is drawn in the cell (its text, a button, ...); a view yields its
/// elements in drawing order and draws each kind it knows.
/// </summary>
public interface ViewElement
{
}

/// <summary>
/// The drop-down button drawn in a cell: anchored to a side of the cell, drawn hot or normal,
/// and copied for every view that changes it.
/// </summary>
public interface IDropDownButton : ViewElement, System.ICloneable
{
    void SetAnchorArea(DevAge.Drawing.AnchorArea anchorArea);

    void SetStyle(DevAge.Drawing.ButtonStyle style);
}

/// <summary>
/// The border drawn around a cell by its view (CellView.SetBorder).
/// </summary>
public interface IBorder
{
}

/// <summary>
/// Character effect of rich text: normal, raised above or lowered below the line.
/// </summary>
public enum TextEffect
{
    Normal,
    Superscript,
    Subscript
}
