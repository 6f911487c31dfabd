/*
 * Event data carrying one integer index, which handlers can both read and overwrite.
 */
using System;

public class IndexEventArgs : EventArgs
{
    private int _index;

    public IndexEventArgs(int index)
    {
        _index = index;
    }

    public int GetIndex()
    {
        return _index;
    }

    public void SetIndex(int index)
    {
        _index = index;
    }
}
