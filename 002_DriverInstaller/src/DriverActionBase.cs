using System;

/// <summary>
/// Base of the operations that work on a device with a package: keeps the two and hands them to the
/// subclass, which does the work in Run.
/// </summary>
public abstract class DriverActionBase : ResolvedReference
{
    private Component device;
    private PackageNode library;

    protected void setApplicationManager(Component value)
    {
        device = value;
    }

    public override Component getDriver()
    {
        return device;
    }

    protected void setLibrary(PackageNode value)
    {
        library = value;
    }

    public override PackageNode getLibrary()
    {
        return library;
    }

    /// <summary>
    /// Returns the file of the package that serves the given device class; throws when the package has
    /// none.
    /// </summary>
    protected ComClassInfo FindDriverFile(Guid classId)
    {
        if (getLibrary() == null)
        {
            throw new DriverInstallException(DriverInstaller.ErrorCode.ProductNeeded);
        }
        ComClassInfo file = getLibrary().FindFileById(classId);
        if (file == null)
        {
            throw new Exception(string.Format("No counterpart found for {0} in driver {1}", getLibrary(), getDriver()));
        }
        return file;
    }
}
