/// <summary>
/// What a mouse click selects in a grid: the cell, its whole column or its whole row.
/// </summary>
public enum MouseButtonKind
{
    Cell,
    Column,
    Row
}
