/*
 * Abstract provider identified by a Guid fixed at construction. Derived classes fill the key name,
 * display name and description through LoadEntry from a registry entry.
 */
using System;

/// <summary>
/// Base class of the providers, identified by a Guid.
/// </summary>
public abstract class ProviderBase : Component
{
    protected string keyName;
    protected string displayName;
    protected string description;
    /// <summary>
    /// Neither group nor owner is assigned in this class, so their getters return null until a
    /// derived class sets them.
    /// </summary>
    protected string group;
    protected ComClassInfo owner;

    public abstract override string Title();
    public abstract override string Summary();

    protected Guid id = Guid.Empty;

    protected ProviderBase(Guid guidId)
    {
        id = guidId;
    }

    public override string ToString()
    {
        // Returns the display name, which is null until LoadEntry or a derived class sets it.
        return GetDisplayName();
    }

    protected virtual void LoadEntry(DriverFileHelper.RegistryEntry entry)
    {
        keyName = entry.GetKeyName();
        displayName = entry.GetDisplayName();
        description = entry.GetDescription();
    }

    public override Guid GetId()
    {
        return id;
    }

    public override string GetKeyName()
    {
        return keyName;
    }

    public override string GetDisplayName()
    {
        return displayName;
    }

    public override string GetDescription()
    {
        return description;
    }

    public virtual string GetGroup()
    {
        return group;
    }

    public override ComClassInfo GetOwner()
    {
        return owner;
    }
}
