/// <summary>
/// Holds an array grid.
/// </summary>
public sealed class ItemHolder : ItemHolderBase
{
    public ItemHolder(ArrayGrid grid)
        : base(grid)
    {
    }

    /// <summary>
    /// Gets the held array grid.
    /// </summary>
    public ArrayGrid GetItem()
    {
        // The constructor only takes an ArrayGrid as the target, and this cast relies on that.
        return (ArrayGrid)GetTarget();
    }
}
