using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// Read-only copy of a dictionary: the entries are copied when it is made, so later changes of the
/// source dictionary do not show in it.
/// </summary>
public sealed class EntryMap<TKey, TValue> : ReadOnlyDictionary<TKey, TValue>
{
    public EntryMap(IDictionary<TKey, TValue> entries)
        : base(new Dictionary<TKey, TValue>(entries))
    {
    }
}
