using System.ComponentModel;

/// <summary>
/// Sealed panel whose overrides pass straight through to the base class; they are the place to add
/// item-specific handling.
/// </summary>
public sealed class ItemHandlerPanel : ItemPanelBase
{
    public ItemHandlerPanel()
    {
    }

    public override void HandleItemAction(GridCellContext context, ItemState state)
    {
        base.HandleItemAction(context, state);
    }

    public override void HandleItemCancel(GridCellContext context, CancelEventArgs e)
    {
        base.HandleItemCancel(context, e);
    }
}
