/*
 * Grid item panel whose value-changing and validating handlers only forward to the base panel,
 * adding no behaviour of their own.
 */
using System.ComponentModel;

public sealed class ItemHandlerPanel : ItemPanelBase
{
    public ItemHandlerPanel()
    {
    }

    public override void HandleValueChanging(GridCellContext context, ItemState state)
    {
        base.HandleValueChanging(context, state);
    }

    public override void HandleValidating(GridCellContext context, CancelEventArgs e)
    {
        base.HandleValidating(context, e);
    }
}
