/*
 * Writes the catalog's packages and devices to standard output as an indented tree, then reports
 * success; it has no package or device of its own and sets no reboot flag. Packages are written
 * recursively, each nesting level two spaces deeper. Devices are grouped by provider GUID, each
 * group headed by its device count, with every device's key, name, optional arguments and driver
 * details below.
 */
using System;
using System.IO;

/// <summary>
/// The "info" operation: writes the packages and devices the catalog discovered to the standard output,
/// one line each, the files of a package and the driver of a device indented below it.
/// </summary>
public sealed class InfoAction : ResolvedReference
{
    private ComponentCatalog2 installation;

    public InfoAction(ComponentCatalog2 installation)
    {
        this.installation = installation;
    }

    public override string GetDisplayName()
    {
        return "Info";
    }

    public override PackageNode getPackage()
    {
        return null;
    }

    public override Component getDevice()
    {
        return null;
    }

    public override void Run(out bool rebootRequired)
    {
        rebootRequired = false;
        TextWriter output = Console.Out;

        output.WriteLine("Packages:");
        foreach (PackageNode package in installation.GetAllPackages())
        {
            WritePackage(output, package, 1);
        }

        output.WriteLine("Devices:");
        foreach (Guid providerId in installation.GetDevices().Keys)
        {
            // A null device list for a provider is shown with a count of 0 and no device lines.
            Component[] devices = installation.GetDevices()[providerId];
            output.WriteLine("  {0} ({1}): {2}", ComponentCatalog2.GetFriendlyName(providerId), providerId, devices == null ? 0 : devices.Length);
            if (devices == null)
            {
                continue;
            }
            foreach (Component device in devices)
            {
                output.WriteLine("    {0}  \"{1}\"", device.GetKeyName(), device.GetDisplayName());
                if (!string.IsNullOrEmpty(device.Arguments))
                {
                    output.WriteLine("      arguments: {0}", device.Arguments);
                }
                ComClassInfo driver = device.GetOwner();
                if (driver == null)
                {
                    // With no owning driver, the device's Title is printed in the driver's place.
                    output.WriteLine("      driver: {0}", device.Title());
                }
                else
                {
                    output.WriteLine("      driver: {0}  {1}", driver, driver.Key());
                    // When the driver has no package, the device's Summary is printed instead.
                    output.WriteLine("      package: {0}", driver.Package() == null ? device.Summary() : driver.Package().ToString());
                }
            }
        }
        // Flushes so everything written reaches the output before success is reported.
        output.Flush();
        setInstallStatus(InstallStatus.Succeeded);
    }

    /// <summary>
    /// Writes a package, its files and, one level deeper, its child packages.
    /// </summary>
    private static void WritePackage(TextWriter output, PackageNode package, int level)
    {
        // Level 1 gives two spaces, so a top-level package is indented 2, its files 4 and its
        // child packages 4.
        string indent = new string(' ', 2 * level);
        ProductDriver product = package as ProductDriver;
        if (product != null)
        {
            // The doubled braces print literal braces around the GUID.
            output.WriteLine("{0}{1}  {{{2}}}", indent, package, product.GetGuid());
        }
        else
        {
            output.WriteLine("{0}{1}", indent, package);
        }
        foreach (ComClassInfo file in package.GetFiles())
        {
            // Without a friendly name, the file's Id is printed as text.
            output.WriteLine("{0}  file: {1}  {2}  {3}", indent, file, ComponentCatalog2.GetFriendlyName(file.Id()) ?? file.Id().ToString(), file.Key());
        }
        foreach (PackageNode child in package.GetChildren())
        {
            WritePackage(output, child, level + 1);
        }
    }
}
