/// <summary>
/// An entry of an EntryCollection: the column it is kept under and its position.
/// </summary>
public sealed class Entry
{
    private string columnName;
    private int index;

    public Entry(string columnName, int index)
    {
        this.columnName = columnName;
        this.index = index;
    }

    public string GetColumnName()
    {
        return columnName;
    }

    public int GetIndex()
    {
        return index;
    }
}
