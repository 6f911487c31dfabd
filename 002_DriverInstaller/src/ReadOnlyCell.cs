using System.Windows.Forms;
using SourceGrid.Cells.Models;
using SourceGrid.Cells.Views;

public sealed class ReadOnlyCell : ResizableGrid
{
	public ReadOnlyCell() : base()
	{
        this.GetModel().AddModel(new RowIndexValueModel());
        // The model is replaced and the flag set to false, which turns off row resizing here.
        this.SetResizeHeightEnabled(false);
	}
}
