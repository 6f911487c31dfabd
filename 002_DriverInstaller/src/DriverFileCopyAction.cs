using System.Diagnostics;
using System.IO;

/// <summary>
/// Installs a product's driver on a device of RegisteredProvider: copies the file pairs of the
/// product's driver file (source, destination) and installs the driver's INF package, which puts it
/// on the devices it matches, this one included.
/// </summary>
public sealed class DriverFileCopyAction : DriverActionBase
{
    public DriverFileCopyAction(RegisteredProvider device, PackageNode product)
    {
        setDevice(device);
        setPackage(product);
    }

    public override string GetDisplayName()
    {
        return string.Format("Installing {0} on {1}", getPackage(), getDevice());
    }

    public override void Run(out bool rebootRequired)
    {
        rebootRequired = false;
        setInstallStatus(InstallStatus.None);

        ComClassInfo driver = FindDriverFile(RegisteredProvider.ProviderId);
        foreach (StringPair pair in driver.GetPairs())
        {
            Trace.WriteLine(string.Format("Copy {0} to {1}", pair.GetKey(), pair.GetValue()));
            File.Copy(pair.GetKey(), pair.GetValue(), true);
        }

        Trace.WriteLine(string.Format("Installing driver {0} from {1} for {2}", driver, driver.Key(), getDevice().GetKeyName()));
        DriverFileHelper.InstallDriver(driver.Key(), out rebootRequired);
        setInstallStatus(InstallStatus.Succeeded);
    }
}
