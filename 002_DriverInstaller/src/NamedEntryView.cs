/// <summary>
/// View of the properties of a NamedEntry: reading a property by name reads it from the entry
/// (NamedEntry.GetValue), so the view always shows the entry's current values.
/// </summary>
public sealed class NamedEntryView
{
    private NamedEntry entry;

    public NamedEntryView(NamedEntry entry)
    {
        this.entry = entry;
    }

    /// <summary>
    /// The value of the property, or null where the entry has none.
    /// </summary>
    public string this[string property]
    {
        get { return entry.GetValue(property); }
    }
}
