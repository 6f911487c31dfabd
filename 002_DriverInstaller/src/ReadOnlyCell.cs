using System.Windows.Forms;
using SourceGrid.Cells.Models;
using SourceGrid.Cells.Views;

public sealed class ReadOnlyCell : oj
{
	public ReadOnlyCell() : base()
	{
        this.GetModel().gbq(new kh());
        // The model is replaced and the flag set to false, which turns off editing for this cell.
        this.eaq(false);
	}
}
