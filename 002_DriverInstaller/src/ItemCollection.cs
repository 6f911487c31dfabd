using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The columns of a table or view, in their order. Read from a view, each column is described by
/// its name and its type code ("s72", "I2", "V0", ...).
/// </summary>
public sealed class ItemCollection : IEnumerable<FieldDescriptor>
{
    private IList<FieldDescriptor> items;

    public ItemCollection(ICollection<FieldDescriptor> fields)
    {
        items = new List<FieldDescriptor>(fields).AsReadOnly();
    }

    /// <summary>
    /// Reads the names and the types of the columns of the view.
    /// </summary>
    public ItemCollection(ConfigurationSet view)
    {
        List<FieldDescriptor> list = new List<FieldDescriptor>();
        using (PropertyStore names = ReadColumnInfo(view, 0))
        using (PropertyStore types = ReadColumnInfo(view, 1))
        {
            int count = names.GetCount();
            for (int i = 1; i <= count; i++)
            {
                list.Add(new FieldDescriptor(names.GetString(i), types.GetString(i)));
            }
        }
        items = list.AsReadOnly();
    }

    private static PropertyStore ReadColumnInfo(ConfigurationSet view, int kind)
    {
        int recordHandle;
        uint result = NativeMethods.ViewGetColumnInfo((int) view.GetHandle(), kind, out recordHandle);
        if (result != 0) throw ComExceptionFactory.GetError(result);
        return PropertyStore.FromHandle((IntPtr) recordHandle, true);
    }

    public int Count
    {
        get { return items.Count; }
    }

    public FieldDescriptor GetItem(int i)
    {
        return items[i];
    }

    /// <summary>
    /// Whether a column has this name (case-sensitive).
    /// </summary>
    public bool Contains(string name)
    {
        foreach (FieldDescriptor item in items)
        {
            if (item.GetName() == name) return true;
        }
        return false;
    }

    public IEnumerator<FieldDescriptor> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
