using System;

/// <summary>
/// An operation the DependencyResolver runs: optionally for one device and one package, with the
/// result it leaves (error code, status, message). BeginInstall, Run and ReleaseResources are called
/// in this order; a failure thrown by them is recorded as the result.
/// </summary>
public abstract class ResolvedReference
{
    private DriverInstaller.ErrorCode errorCode = DriverInstaller.ErrorCode.Success;
    private InstallStatus installStatus = InstallStatus.None;
    private string errorMessage;

    /// <summary>
    /// Text describing the operation.
    /// </summary>
    public abstract string GetDisplayName();

    /// <summary>
    /// The package the operation works with, or null.
    /// </summary>
    public abstract PackageNode getPackage();

    /// <summary>
    /// The device the operation works on, or null.
    /// </summary>
    public abstract Component getDevice();

    /// <summary>
    /// Prepares the operation; the base resets the result of an earlier run.
    /// </summary>
    public virtual void BeginInstall()
    {
        setErrorCode(DriverInstaller.ErrorCode.Success);
        setInstallStatus(InstallStatus.None);
        setErrorMessage(null);
    }

    /// <summary>
    /// Does the work of the operation.
    /// </summary>
    /// <param name="rebootRequired">Set when the work needs a reboot to take effect.</param>
    public abstract void Run(out bool rebootRequired);

    /// <summary>
    /// Ends the operation; the base writes its result to the trace.
    /// </summary>
    public virtual void ReleaseResources()
    {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1} ({2}) {3}", GetDisplayName(), getErrorCode(), getInstallStatus(), GetErrorMessage()));
    }

    /// <summary>
    /// Error code the operation ended with; Success until it fails.
    /// </summary>
    public DriverInstaller.ErrorCode getErrorCode()
    {
        return errorCode;
    }

    protected void setErrorCode(DriverInstaller.ErrorCode value)
    {
        errorCode = value;
    }

    public InstallStatus getInstallStatus()
    {
        return installStatus;
    }

    protected void setInstallStatus(InstallStatus value)
    {
        installStatus = value;
    }

    /// <summary>
    /// Message of the last failure, or null.
    /// </summary>
    public string GetErrorMessage()
    {
        return errorMessage;
    }

    protected void setErrorMessage(string message)
    {
        errorMessage = message;
    }

    /// <summary>
    /// Records an exception as the result of the operation: the code of a DriverInstallException, else
    /// UnknownError.
    /// </summary>
    internal void SetFailure(Exception ex)
    {
        if (ex is DriverInstallException)
        {
            setErrorCode(((DriverInstallException)ex).toErrorCode());
        }
        else
        {
            setErrorCode(DriverInstaller.ErrorCode.UnknownError);
        }
        setInstallStatus(InstallStatus.Failed);
        setErrorMessage(ex.Message);
    }

    /// <summary>
    /// True when the operation updates the product the device's current driver already comes from (a
    /// package of the same name), rather than bringing another one.
    /// </summary>
    public bool isUpdate()
    {
        Component device = getDevice();
        PackageNode package = getPackage();
        if (device == null || package == null || device.GetOwner() == null || device.GetOwner().Package() == null)
        {
            return false;
        }
        return device.GetOwner().Package().GetName() == package.GetName();
    }
}
