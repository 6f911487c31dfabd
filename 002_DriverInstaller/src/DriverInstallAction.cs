using System.Diagnostics;

/// <summary>
/// Installs a product's driver on a device of ToolIds: installs the INF package of the product's file
/// for that device class, which puts it on the devices it matches, this one included.
/// </summary>
public sealed class DriverInstallAction : DriverActionBase
{
    public DriverInstallAction(ToolIds device, PackageNode product)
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

        ComClassInfo driver = FindDriverFile(ToolIds.NetClassId);
        Trace.WriteLine(string.Format("Installing driver {0} from {1} for {2}", driver, driver.Key(), getDevice().GetKeyName()));
        DriverFileHelper.InstallDriver(driver.Key(), out rebootRequired);
        setInstallStatus(InstallStatus.Succeeded);
    }
}
