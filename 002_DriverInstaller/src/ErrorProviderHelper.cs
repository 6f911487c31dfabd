/*
 * Extends ErrorProvider with recursive checks over a control tree. It reports whether any control
 * at or below a root has error text, and clears the error text of every control in that tree.
 */
using System.Windows.Forms;
using System.ComponentModel;

public sealed class ErrorProviderHelper : ErrorProvider {
	public ErrorProviderHelper() : base() {}
	public ErrorProviderHelper(ContainerControl pControl) : base(pControl)  {}
	public ErrorProviderHelper(IContainer pContainer) : base(pContainer)  {}

	public bool HasErrors() {return ControlHasErrors(this.ContainerControl);}
	public void ClearErrors() {ControlClearErrors(this.ContainerControl);}
	public bool HasErrorsIn(Control pControl) {return ControlHasErrors(pControl);}
	/// <summary>
	/// Searches depth-first and returns true at the first control whose error text is non-empty,
	/// without visiting the rest.
	/// </summary>
	private bool ControlHasErrors(Control pControl) {
		if (!string.IsNullOrEmpty(GetError(pControl))) return true;
		foreach(Control mChildControl in pControl.Controls) {
			if (ControlHasErrors(mChildControl)) return true;
		}
		return false;
	}
	private void ControlClearErrors(Control pControl) {
		SetError(pControl, null);
		foreach(Control mChildControl in pControl.Controls) {
			ControlClearErrors(mChildControl);
		}
	}
}
