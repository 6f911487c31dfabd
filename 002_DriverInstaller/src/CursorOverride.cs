/*
 * Swaps a control's cursor and can put the old one back later.
 */
using System.Windows.Forms;

public sealed class CursorOverride
{
    private Cursor cursor;

    private Cursor previousCursor;

    private Control control;

    public CursorOverride(Cursor cursor)
    {
        this.cursor = cursor;
    }

    public void ApplyCursor(Control target)
    {
        // A second call is ignored until the cursor is restored.
        if (control == null)
        {
            control = target;
            previousCursor = control.Cursor;
            control.Cursor = cursor;
        }
    }

    public void RestoreCursor()
    {
        // It restores only if the cursor is still ours.
        if (control != null && control.Cursor == cursor)
        {
            control.Cursor = previousCursor;
            control = null;
        }
    }
}
