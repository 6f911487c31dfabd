/*
 * Installs, re-enables or disables a network filter component on one adapter according to the
 * selected driver package. It reports the outcome through install status, error code and message
 * rather than by throwing. Calls must run in the order BeginInstall, Run, ReleaseResources:
 * BeginInstall may raise the machine's filter limit and creates the ComponentConfigurator that Run
 * uses, and ReleaseResources disposes it. When Run finds an installed filter whose identity
 * differs from the package's, it removes that component and its INF packages before installing
 * afresh.
 */
using System;
using System.Diagnostics;

/// <summary>
/// Does most of the heavy work for the DriverInstaller.
/// </summary>
public sealed class DriverInstallTask : DriverActionBase
{
    internal const string FilterComponentId = "SDRV_FILTER_VIMBA";
    /// <summary>
    /// These COM error codes are compared only against the inner COMException in Run's catch block,
    /// to pick a specific error code instead of UnknownError.
    /// </summary>
    private const int NetCfgNoWriteLock = unchecked((int)0x8004A024);
    private const int NetCfgMaxFilterLimit = unchecked((int)0x8004A029);

    private ComponentConfigurator _configurator;
    /// <summary>
    /// Off by default and set off again in the constructor; only when it is true may BeginInstall
    /// raise the filter limit.
    /// </summary>
    private bool _retryEnabled = false;

    /// <summary>
    /// Constructor, store arguments.
    /// </summary>
    public DriverInstallTask(MachineRegistration adapter, PackageNode package)
    {
        setDevice(adapter);
        setPackage(package);

        SetRetryEnabled(false);
    }

    /// <summary>
    /// The device of this task, a network adapter.
    /// </summary>
    private MachineRegistration getAdapter()
    {
        return (MachineRegistration)getDevice();
    }

    public bool IsRetryEnabled()
    {
        return _retryEnabled;
    }

    public void SetRetryEnabled(bool value)
    {
        _retryEnabled = value;
    }

    /// <summary>
    /// Leaves out whichever of package or version is null; for example, a package without a version
    /// gives "&lt;name&gt; &lt;adapter&gt; - Driver Installer".
    /// </summary>
    public override string GetDisplayName()
    {
        if (getPackage() == null)
        {
            return string.Format("{0} - Driver Installer", getAdapter().GetDisplayName());
        }
        
        if (getPackage().GetVersion() == null)
        {
            return string.Format("{0} {1} - Driver Installer", 
                getPackage().GetName(),
                getAdapter().GetDisplayName());
        }
        else
        {
            return string.Format("{0} {1} {2} - Driver Installer",
                getPackage().GetName(),
                getPackage().GetVersion(),
                getAdapter().GetDisplayName());
        }
    }

    public override void BeginInstall()
    {
        base.BeginInstall();
        // Raises the limit by one only when all of these hold: there is no context, a non-negative
        // limit is set, the filter count has reached it, the limit is below 14 and retry is on.
        // For example, count 8 with limit 8 writes 9, while count 7 with limit 8 changes nothing.
        if (
            (MachineRegistration.GetContext() == null) &&
            (MachineRegistration.ReadFilterLimit() >= 0) &&
            (MachineRegistration.GetFilterCount() >= MachineRegistration.ReadFilterLimit()) &&
            (MachineRegistration.ReadFilterLimit() < 14) &&
            IsRetryEnabled())
        {
            MachineRegistration.WriteFilterLimit(MachineRegistration.GetFilterCount() + 1);
        }

        // The configurator is created for each install and released in ReleaseResources, so
        // Run needs BeginInstall to be called first.
        _configurator = new ComponentConfigurator("Driver Installer", true);
    }

    public override void ReleaseResources()
    {
        base.ReleaseResources();
        // The null check lets this run without a prior BeginInstall, and clearing the field keeps
        // a second call from disposing the configurator again.
        if (_configurator != null)
        {
            _configurator.Dispose();
            _configurator = null;
        }
    }

    /// <summary>
    /// Actual code when pressing the install button, depend upon the current
    /// selection of the device list.
    /// </summary>
    public override void Run(out bool rebootRequired)
    {
        rebootRequired = false;

        // reset the status for each install
        setInstallStatus(InstallStatus.None);

        try
        {
            if (getPackage() == null)
            {
                Trace.WriteLine(string.Format("No selected library for {0} for DeviceGUID {1}",
                    getPackage(), getAdapter()));
            }
            else
            {
                Trace.WriteLine(string.Format("Selected library for {0} for DeviceGUID {1}",
                    getPackage(), getAdapter()));
            }

            rebootRequired = false;
            if (getPackage() != null)
            {
                // The package must hold a file matching the adapter's id; without one, the plain
                // Exception below ends in the catch block as UnknownError.
                ComClassInfo filter = getPackage().FindFileById(getAdapter().GetId());
                if (filter == null)
                {
                    throw new Exception(string.Format(
                        "No counterpart found for {0} in driver {1}",
                        getPackage(), getAdapter()));
                }

                ComponentConfigurator.ComponentInfo[] bindings = ComponentCatalog.FindComponents(FilterComponentId);
                ComponentConfigurator.ComponentInfo binding;
                bool rebind;

                // Only the first component found is checked, and finding none leads straight to a
                // fresh install.
                if (bindings.Length > 0)
                {
                    binding = bindings[0];
                    // If the installed component has the same identity as the package's INF, it is
                    // already the right one, so only the adapter's binding is turned on instead of
                    // reinstalling.
                    if (binding.GetInstanceId() == DriverFileHelper.ReadInfIdentity(filter.Key()))
                    {
                        rebind = true;
                    }
                    else
                    {
                        Trace.WriteLine(string.Format(
                            "{0} Building fresh upper edge with selected binding for {1}",
                            FilterComponentId, getAdapter()));
                        // Failures while removing the old component or its INF packages are only
                        // traced, so the fresh install below still runs.
                        try
                        {
                            _configurator.UninstallComponent(FilterComponentId, ref rebootRequired);
                        }
                        catch(Exception ex)
                        {
                            Trace.WriteLine(string.Format("An exception occurred while deleting network filter : {0} ({1})", ex.Message, FilterComponentId));
                        }
                        try
                        {
                            uninstallFilterInfs();
                        }
                        catch(Exception ex)
                        {
                            Trace.WriteLine(string.Format("An exception occurred while clearing network filter DB : {0}", ex.Message));
                        }
                        rebind = false;
                    }
                }
                else
                {
                    rebind = false;
                }

                if (rebind)
                {
                    _configurator.SetBindingEnabled(FilterComponentId,
                        getAdapter().getBindingName(), true, ref rebootRequired);
                }
                else
                {
                    _configurator.InstallComponent(filter.Key(), ref rebootRequired);
                }
            }
            else if (getAdapter().getAdapterName() == null)
            {
                Trace.WriteLine(string.Format("No library and no binding selected for {0}",
                    getAdapter().GetDisplayName()));
            }
            else
            {
                // With no package selected but an adapter present, the binding is turned off
                // instead of installed.
                _configurator.SetBindingEnabled(FilterComponentId,
                    getAdapter().getBindingName(), false, ref rebootRequired);
            }

            // Reached only when no step threw; any exception skips this line and is handled by the
            // catch block.
            setInstallStatus(InstallStatus.Succeeded);
        }
        catch (Exception ex)
        {
            Trace.WriteLine(string.Format("Exception: {0})", ex.ToString()));

            setInstallStatus(InstallStatus.Failed);

            // A DriverInstallException supplies its own code. A COMException is examined only as
            // the inner exception, where two known codes get specific values and all others get
            // UnknownError. Every other failure is UnknownError, and the exception message is
            // stored in all cases.
            if (ex is DriverInstallException)
            {
                setErrorCode(((DriverInstallException)ex).toErrorCode());
            }
            else if (ex.InnerException != null && ex.InnerException is System.Runtime.InteropServices.COMException)
            {
                System.Runtime.InteropServices.COMException comEx =
                    (System.Runtime.InteropServices.COMException)ex.InnerException;
                if (comEx.ErrorCode == NetCfgNoWriteLock)
                {
                    setErrorCode(DriverInstaller.ErrorCode.NetworkConfigInterfaceLocked);
                }
                else if (comEx.ErrorCode == NetCfgMaxFilterLimit)
                {
                    setErrorCode(DriverInstaller.ErrorCode.MaxNetworkFilterDriversReached);
                }
                else
                {
                    setErrorCode(DriverInstaller.ErrorCode.UnknownError);
                }
            }
            else
            {
                setErrorCode(DriverInstaller.ErrorCode.UnknownError);
            }
            setErrorMessage(ex.Message);
        }
    }

    /// <summary>
    /// Uninstalls the driver packages in the Windows INF folder that belong to the filter.
    /// </summary>
    private void uninstallFilterInfs()
    {
        // Looks only at oem*.inf files directly in the Windows INF folder and reads each one's
        // identity. It uninstalls every file whose identity matches FilterComponentId, ignoring
        // case; with no match, the folder is left unchanged.
        string infFolder = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "INF");
        string[] files = System.IO.Directory.GetFiles(infFolder, "oem*.inf", System.IO.SearchOption.TopDirectoryOnly);
        foreach (string file in files)
        {
            string name = DriverFileHelper.ReadInfIdentity(file);
            if (string.Compare(name, FilterComponentId, true) == 0)
            {
                DriverFileHelper.UninstallInf(file, true);
            }
        }
    }
}
