using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Gathers the installed packages for a provider id from every finder of the program; each finder
/// decides by its own id test whether it answers. A package that another one holds as a child (a
/// transport layer that belongs to an SDK installation) is listed only under its parent.
/// </summary>
public static class ComponentLoader
{
    private delegate PackageNode[] Finder(Guid id);

    public static PackageNode[] LoadPackages(Guid id)
    {
        Finder[] finders = new Finder[]
        {
            DriverInstaller.FireGrabTL.GetInstalledProducts,
            DriverInstaller.FirePackage.GetInstalledProducts,
            DriverInstaller.GigETL.GetInstalledProducts,
            DriverInstaller.UniversalPackage.GetInstalledProducts,
            DriverInstaller.UsbTL.GetInstalledProducts,
            DriverInstaller.VimbaSdk.GetInstalledProducts,
            InstallLocator.GetInstalledLocators,
            RegisteredInstall.FindInstalled,
            FindDriverProduct
        };

        List<PackageNode> packages = new List<PackageNode>();
        foreach (Finder finder in finders)
        {
            // A finder that fails is traced and skipped, so the others are still listed.
            try
            {
                packages.AddRange(finder(id));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Error finding packages with {0}.{1} for {2}", finder.Method.DeclaringType.Name, finder.Method.Name, id));
                Trace.WriteLine(ex.ToString());
            }
        }

        List<PackageNode> result = new List<PackageNode>();
        foreach (PackageNode package in packages)
        {
            bool isChild = false;
            foreach (PackageNode parent in packages)
            {
                if (parent != package && new List<PackageNode>(parent.GetChildren()).Contains(package))
                {
                    isChild = true;
                    break;
                }
            }
            if (!isChild)
            {
                result.Add(package);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// The device driver installed for the devices of RegisteredProvider, when there is one.
    /// </summary>
    private static PackageNode[] FindDriverProduct(Guid id)
    {
        if (id == RegisteredProvider.ProviderId)
        {
            return new PackageNode[] { new DriverProduct() };
        }
        return new PackageNode[0];
    }
}
