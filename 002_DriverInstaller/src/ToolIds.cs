using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// A device of the network (ethernet) adapter class, and the ids of the device
/// classes the products serve besides RegisteredProvider and MachineRegistration. A device's driver is
/// the package file installed from the device's driver INF.
/// </summary>
public sealed class ToolIds : ProviderBase
{
    /// <summary>
    /// Class of the network adapters (GUID_DEVCLASS_NET).
    /// </summary>
    public static readonly Guid NetClassId = new Guid("4d36e972-e325-11ce-bfc1-08002be10318");

    /// <summary>
    /// Class of the USB devices (GUID_DEVCLASS_USB), served by the USB transport layer.
    /// </summary>
    public static readonly Guid UsbClassId = new Guid("36fc9e60-c465-11cf-8056-444553540000");

    static ToolIds()
    {
        ComponentCatalog2.SetFriendlyName(NetClassId, StringTable.GetString(289374677));
    }

    private ToolIds() : base(NetClassId) { }

    public override string Title()
    {
        return StringTable.GetString(289377544);
    }

    public override string Summary()
    {
        return StringTable.GetString(289374677);
    }

    /// <summary>
    /// Detects the present devices of the class and the driver each has from the given packages.
    /// </summary>
    public static ToolIds[] ResolveDevices(PackageNode[] packages)
    {
        List<ToolIds> devices = new List<ToolIds>();
        try
        {
            DriverFileHelper.RegistryEntry[] entries;
            using (DriverFileHelper helper = new DriverFileHelper(NetClassId))
            {
                entries = helper.GetEntries();
            }

            foreach (DriverFileHelper.RegistryEntry entry in entries)
            {
                // One failing entry is traced and skipped.
                try
                {
                    ToolIds device = new ToolIds();
                    device.LoadEntry(entry);
                    foreach (PackageNode package in packages)
                    {
                        device.owner = package.FindFileAtPath(NetClassId, entry.GetInfPath());
                        if (device.owner != null)
                            break;
                    }
                    devices.Add(device);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("Error reading device {0}", entry.GetName()));
                    Trace.WriteLine(ex.ToString());
                }
            }
        }
        catch (Exception ex)
        {
            Trace.WriteLine("Error reading the network devices");
            Trace.WriteLine(ex.ToString());
        }
        return devices.ToArray();
    }
}
