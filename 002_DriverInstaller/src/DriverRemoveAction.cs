using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>
/// The "remove" operation: takes the driver packages of a product out of the driver store, that is the
/// published copies (oem*.inf) of the product's INF files. With the force option a package is removed
/// even while devices use it; they keep the removed driver until the next reboot, so a reboot is then
/// required.
/// </summary>
public sealed class DriverRemoveAction : DriverActionBase
{
    private bool force;

    public DriverRemoveAction(PackageNode product, bool force)
    {
        setPackage(product);
        this.force = force;
    }

    public override string GetDisplayName()
    {
        return string.Format("Removing {0}{1}", getPackage(), force ? " (forced)" : "");
    }

    public override void Run(out bool rebootRequired)
    {
        rebootRequired = false;
        setInstallStatus(InstallStatus.None);
        setErrorCode(DriverInstaller.ErrorCode.Success);

        // INF files the present devices are installed from, to tell whether a removal needs a reboot.
        List<string> usedInfs = new List<string>();
        using (DriverFileHelper devices = new DriverFileHelper(Guid.Empty, DriverFileHelper.DIGCF_PRESENT | DriverFileHelper.DIGCF_ALLCLASSES))
        {
            foreach (DriverFileHelper.RegistryEntry entry in devices.GetEntries())
            {
                if (entry.GetInfPath() != null)
                {
                    usedInfs.Add(Path.GetFileName(entry.GetInfPath()).ToLowerInvariant());
                }
            }
        }

        // A failing file does not stop the others; the last failure is the one kept.
        foreach (ComClassInfo file in getPackage().GetFiles())
        {
            try
            {
                string[] published = DriverFileHelper.FindPublishedInfs(file.Key());
                if (published.Length == 0)
                {
                    Trace.WriteLine(string.Format("{0} is not in the driver store", file.Key()));
                    continue;
                }
                foreach (string inf in published)
                {
                    bool inUse = usedInfs.Contains(Path.GetFileName(inf).ToLowerInvariant());
                    Trace.WriteLine(string.Format("Removing {0} ({1}){2}", inf, file, inUse ? ", in use" : ""));
                    DriverFileHelper.UninstallInf(inf, force);
                    if (inUse)
                    {
                        rebootRequired = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Removing {0} failed.", file));
                Trace.WriteLine(ex);
                SetFailure(ex);
            }
        }

        setInstallStatus(getErrorCode() == DriverInstaller.ErrorCode.Success ? InstallStatus.Succeeded : InstallStatus.Failed);
    }
}
