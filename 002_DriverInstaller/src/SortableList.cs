/*
 * List whose sorting is always allowed; SortBy ignores its arguments and uses the default
 * comparer.
 */
using System.Collections.Generic;

public sealed class SortableList<T> : List<T>, ISortableList
{
    public bool AllowSorting
    {
        get
        {
            return true;
        }
        set
        {
        }
    }

    public void SortBy(string propertyName, bool ascending)
    {
        Sort();
    }
}
