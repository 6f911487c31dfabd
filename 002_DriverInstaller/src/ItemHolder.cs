/// <summary>
/// The rows of an array grid.
/// </summary>
public sealed class ItemHolder : ItemHolderBase
{
    public ItemHolder(ArrayGrid grid)
        : base(grid)
    {
    }

    /// <summary>
    /// Gets the array grid the rows belong to.
    /// </summary>
    public ArrayGrid GetArrayGrid()
    {
        // The constructor only takes an ArrayGrid as the target, and this cast relies on that.
        return (ArrayGrid)GetTarget();
    }
}
