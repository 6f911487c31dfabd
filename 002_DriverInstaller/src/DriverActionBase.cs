using System;

/// <summary>
/// Base of the operations that work on a device with a package: keeps the two and hands them to the
/// subclass, which does the work in Run.
/// </summary>
public abstract class DriverActionBase : ResolvedReference
{
    private Component device;
    private PackageNode package;

    protected void setDevice(Component value)
    {
        device = value;
    }

    public override Component getDevice()
    {
        return device;
    }

    protected void setPackage(PackageNode value)
    {
        package = value;
    }

    public override PackageNode getPackage()
    {
        return package;
    }

    /// <summary>
    /// Returns the file of the package that serves the given device class; throws when the package has
    /// none.
    /// </summary>
    protected ComClassInfo FindDriverFile(Guid classId)
    {
        if (getPackage() == null)
        {
            throw new DriverInstallException(DriverInstaller.ErrorCode.ProductNeeded);
        }
        ComClassInfo file = getPackage().FindFileById(classId);
        if (file == null)
        {
            throw new Exception(string.Format("No counterpart found for {0} in driver {1}", getPackage(), getDevice()));
        }
        return file;
    }
}
