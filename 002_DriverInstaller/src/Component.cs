using System;

/// <summary>
/// Base class of the devices the catalog discovers (one per device of a provider's class); the
/// providers implement the members from the registry entry and the driver they found for the device.
/// </summary>
public abstract class Component
{
    /// <summary>
    /// Command line arguments of the device; empty or null unless its provider builds them (the network
    /// adapters of MachineRegistration do).
    /// </summary>
    private string arguments;

    public string Arguments
    {
        get { return arguments; }
        set { arguments = value; }
    }

    /// <summary>
    /// Id of the provider (device class) the device belongs to.
    /// </summary>
    public abstract Guid GetId();

    /// <summary>
    /// Identifier of the device, as given on the command line to select it.
    /// </summary>
    public abstract string GetKeyName();

    /// <summary>
    /// Name shown for the device.
    /// </summary>
    public abstract string GetDisplayName();

    /// <summary>
    /// Description of the device, shown as its tooltip.
    /// </summary>
    public abstract string GetDescription();

    /// <summary>
    /// The driver currently installed for the device, or null when none was recognized.
    /// </summary>
    public abstract ComClassInfo GetOwner();

    /// <summary>
    /// Text of the provider shown when the device has no driver package.
    /// </summary>
    public abstract string Title();

    /// <summary>
    /// Text of the provider shown when the driver of the device comes from no known package.
    /// </summary>
    public abstract string Summary();

    /// <summary>
    /// Version text of the device's current driver; null when there is no driver or it has no version.
    /// </summary>
    public string GetVersionString()
    {
        ComClassInfo driver = GetOwner();
        if (driver == null || driver.Version() == null)
        {
            return null;
        }
        return driver.Version().ToString();
    }
}
