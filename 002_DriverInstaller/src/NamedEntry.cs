using System.Reflection;

[DefaultMember("Item")]
public abstract class NamedEntry
{
    private string name;
    private string userSid;
    private EntryKind kind;

	private NamedEntryView view;

    internal NamedEntry(string name, 
        string userSid,
        EntryKind kind)
    {
        // The machine group (WinApis) never keeps a user SID, whatever the caller passed.
        if (kind == EntryKind.WinApis)
        {
            // the machine group has no user SID
            userSid = null;
        }

        this.name = name;
        this.userSid = userSid;
        this.kind = kind;
    }

    public string GetUserSid()
    {
        return userSid;
    }

    public EntryKind GetKind()
    {
        return kind;
    }

    public abstract bool IsAvailable();

    public abstract string GetValue(string property);
    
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
