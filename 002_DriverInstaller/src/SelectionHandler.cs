using System;
using SourceGrid.Cells.Controllers;

public sealed class SelectionHandler : ItemPanelBase
{
    public SelectionHandler()
    {
    }

    public static readonly SelectionHandler Instance = new SelectionHandler();

    public override void OnClick(GridCellContext sender, System.EventArgs e)
    {
        base.OnClick(sender, e);

        // A click selects the cell's column in the grid selection, after the base handling has
        // run.
        sender.grid.GetSelection().SetColumnSelected(sender.position.Column, true);
    }
}
