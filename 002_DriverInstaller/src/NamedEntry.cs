using System.Reflection;

[DefaultMember("Item")]
public abstract class NamedEntry
{
    private string name;
    private string trafficCode;
    private EntryKind columnType;

	private NamedEntryView view;

    internal NamedEntry(string name, 
        string trafficCode,
        EntryKind column_type)
    {
        // The machine group (WinApis) never keeps a code, whatever the caller passed.
        if (column_type == EntryKind.WinApis)
        {
            // the machine group has no code
            trafficCode = null;
        }

        this.name = name;
        this.trafficCode = trafficCode;
        this.columnType = column_type;
    }

    public string GetVersion()
    {
        return trafficCode;
    }

    public EntryKind GetKind()
    {
        return columnType;
    }

    public abstract bool IsAvailable();

    public abstract string GetValue(string tableName);
    
    /// <summary>
    /// Returns the view of this entry, created on first use
    /// </summary>
    public virtual NamedEntryView GetView()
    {
        // Created lazily and cached, so each call returns the same view.
        if (view == null)
            view = new NamedEntryView(this);

        return view;
    }

    internal string GetName()
    {
        return name;
    }

    internal abstract int GetItemCount();

}
