/// <summary>
/// Grid element that adds one active flag, read and set directly.
/// </summary>
public class ObservableBase : GridBase2 {
	bool mActive;
	public ObservableBase(GridCellContext pContext) : base(pContext) {}
	public bool IsActive() {return mActive;}
	public void SetActive(bool pValue) {mActive = pValue;}
}
