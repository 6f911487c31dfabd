/*
 * TextBox whose text is parsed into a value by an optional ValueFormatter, falling back to the raw
 * text when none is set. Validation cancels the focus change when parsing fails. When enabled, it
 * also rewrites the text in the formatter's display form.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

public sealed class FormattedTextBox : TextBox {
	bool mUseFormatter = false;
	ValueFormatter mFormatter = null;
	public FormattedTextBox() {}

	/// <summary>
	/// Parsing uses the formatter whenever one is set, but reformatting also needs UseFormatter to
	/// be true.
	/// </summary>
	protected override void OnValidating(CancelEventArgs e) {
		base.OnValidating (e);
		object mValue;
		if (!TryGetValue(out mValue)) {
			e.Cancel = true;
		} else {
			if (UseFormatter() && Formatter() != null) {
				if (Formatter().UseDisplayText) {
					Text = Formatter().GetDisplay(mValue);
				} else {
					Text = Formatter().GetDisplayValue(mValue);
				}
			}
		}
	}

	public bool UseFormatter() {return mUseFormatter;}
	public void SetUseFormatter(bool pValue) {mUseFormatter = pValue;}
	public ValueFormatter Formatter() {return mFormatter;}
	/// <summary>
	/// Unhooks the old formatter before hooking the new one, so only the current one triggers
	/// refreshes; assigning the same formatter again does nothing.
	/// </summary>
	public void SetFormatter(ValueFormatter pValue) {
		if (mFormatter != pValue) {
			if (mFormatter != null) {mFormatter.Changed -= new EventHandler(Formatter_Changed);}
			mFormatter = pValue;
			if (mFormatter != null) {mFormatter.Changed += new EventHandler(Formatter_Changed);}
			RefreshFromFormatter();
		}
	}
	private void Formatter_Changed(object sender, EventArgs e) {
		RefreshFromFormatter();
	}

	protected void RefreshFromFormatter() {
		// Empty
	}

	public bool TryGetValue(out object pValue) {
		if (Formatter()  != null) {
			if (Formatter().FromText(this.Text, out pValue)) {
				return true;
			} else {
				return false;
			} 
		} else {
			pValue = Text;
			return true;
		}
	}
	public object GetValue() {
		object mValue;
		if (TryGetValue(out mValue)) {
			return mValue;
		} else {
			throw new System.ArgumentOutOfRangeException("Invalid value"); 
		}
	}

	/// <summary>
	/// Uses the formatter regardless of UseFormatter; without one, null shows as empty text.
	/// </summary>
	public void SetValue(object pValue) {
		if (Formatter() != null) {
			if (Formatter().UseDisplayText) {
				Text = Formatter().GetDisplay(pValue);
			} else {
				Text = Formatter().GetDisplayValue(pValue);
			}
		} else {
			if (pValue == null) {
				Text = string.Empty;
			} else {
				Text = pValue.ToString();
			}
		}
	}
}
