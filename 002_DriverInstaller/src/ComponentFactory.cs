using System;

/// <summary>
/// Detects the devices of a provider: each provider class finds its present devices and the driver
/// each has from the given packages.
/// </summary>
public static class ComponentFactory
{
    public static Component[] CreateComponents(Guid id, PackageNode[] packages)
    {
        if (id == RegisteredProvider.ProviderId)
        {
            return RegisteredProvider.ResolveProviders(packages);
        }
        if (id == MachineRegistration.ClassId)
        {
            return MachineRegistration.ResolveFromItems(packages);
        }
        if (id == ToolIds.NetClassId)
        {
            return ToolIds.ResolveDevices(packages);
        }
        return new Component[0];
    }
}
