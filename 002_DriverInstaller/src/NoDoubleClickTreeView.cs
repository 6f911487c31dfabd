/*
 * TreeView that swallows one window message before the base TreeView can process it.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// TreeView that ignores double clicks.
/// </summary>
public class NoDoubleClickTreeView : System.Windows.Forms.TreeView
{
    public NoDoubleClickTreeView() : base()
	{
    }

    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
        // The message is marked handled with a zero result and returned early. Every other message
        // passes through unchanged.
        if (m.Msg == 0x0203)
        {
            m.Result = IntPtr.Zero;
            return;
        }
        base.WndProc(ref m);
    }
}
