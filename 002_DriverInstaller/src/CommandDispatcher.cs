/*
 * Runs one command from the parsed options against a freshly loaded ComponentCatalog2 and turns
 * the outcome into an integer exit code. Execute logs the command, refreshes the catalog, and
 * picks a handler by command type. Most handlers turn the command-line product strings into
 * PackageNode objects through FindProducts and the device strings into Component objects through
 * FindDevices. The action handlers then queue their operations in a DependencyResolver, run them
 * all, and report the first operation that did not succeed. Any exception thrown along the way
 * becomes an error code in Execute, so callers only ever see a return value.
 */
using System;

/// <summary>
/// Runs the command given on the command line
/// </summary>
public sealed class CommandDispatcher
{
    /// <summary>
    /// Source of the command, product strings, device strings and the retry and force flags. It is
    /// set once in the constructor and only read afterwards.
    /// </summary>
    private InstallerOptions configuration;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="configuration">Command line configuration</param>
    public CommandDispatcher(InstallerOptions configuration)
    {
        // A null value is not rejected here. Execute then reports UnknownError, because the first
        // access to the options throws inside its try block.
        this.configuration = configuration;
    }

    /// <summary>
    /// Runs a command (typically obtained from the command line)
    /// </summary>
    /// <returns>The error code</returns>
    public int Execute()
    {
        // Starts at Success. Every branch of the switch either overwrites it or throws, and both
        // catch blocks replace it.
        DriverInstaller.ErrorCode errorCode = DriverInstaller.ErrorCode.Success;

        try
        {
            // Written before Indent, so any trace lines produced while the command runs appear
            // nested under this line.
            System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289377592), configuration.GetCommand()));
            System.Diagnostics.Trace.Indent();

            // A new catalog is built on each call. It is refreshed before the switch because
            // FindById, FindByName, GetDevices and GetAllDevices all read from it.
            ComponentCatalog2 installation = new ComponentCatalog2();

            // load product catalogs for initialization 
            installation.Refresh();

            // find proper function
            DriverInstaller.Command commandType = configuration.GetCommand();
            // Each case either stores a handler's code or throws. A thrown DriverInstallException
            // carries its own code out through the catch below.
            switch (commandType)
            {
                // Info uses neither the product strings nor the device strings. Its result comes
                // entirely from the InfoAction.
                case DriverInstaller.Command.Info:
                    errorCode = this.PrintInfo(installation);
                    break;

                case DriverInstaller.Command.Install:
                    errorCode = this.InstallProduct(installation);
                    break;

                case DriverInstaller.Command.IsInstalled:
                    errorCode = this.CheckInstalled(installation);
                    break;

                case DriverInstaller.Command.Add:
                    errorCode = this.AddProducts(installation);
                    break;

                case DriverInstaller.Command.Remove:
                    errorCode = this.RemoveProducts(installation);
                    break;

                // FindProducts already throws ProductNotFound for any string it cannot resolve, so
                // this length check only fires when no product strings were given. For example, an
                // unknown name gives ProductNotFound, while an empty list gives ProductNeeded.
                case DriverInstaller.Command.Exists:
                    if (this.FindProducts(installation).Length == 0)
                    {
                        throw new DriverInstallException(DriverInstaller.ErrorCode.ProductNeeded);
                    }
                    errorCode = DriverInstaller.ErrorCode.Success;
                    break;

                // internal command, do not expose
                case DriverInstaller.Command.Uninstall:
                    // Rejected exactly like an unrecognised command, with the same message and
                    // UnknownCommand.
                    throw new DriverInstallException(
                        string.Format(StringTable.GetString(289377631), configuration.GetCommand()),
                        DriverInstaller.ErrorCode.UnknownCommand);

                default:
                    throw new DriverInstallException(
                        string.Format(StringTable.GetString(289377631), configuration.GetCommand()),
                        DriverInstaller.ErrorCode.UnknownCommand);
            }
        }
        catch (DriverInstallException e)
        {
            System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289377660), e));
            // Keeps the specific code carried by the exception, such as DeviceNeeded or
            // ProductNotFound, as the exit code.
            errorCode = e.toErrorCode();
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289377660), e));
            // Every other exception collapses into UnknownError. This includes the plain Exception
            // that InstallProduct throws for an unsupported device type, and any failure inside
            // the handlers' operations that escapes as an exception.
            errorCode = DriverInstaller.ErrorCode.UnknownError;
        }
        finally
        {
            // Pairs with the Indent above, on both the normal path and the failing one, so the
            // closing trace line is written at the outer level.
            System.Diagnostics.Trace.Unindent();
        }

        System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289377642), errorCode));

        // The enum's numeric value is returned directly as the process-level result.
        return (int)errorCode;
    }

    /// <summary>
    /// Finds the products matching the products requested on the command line.
    /// Throws a DriverInstallException if a requested product cannot be found.
    /// </summary>
    /// <param name="installation">Installation to query</param>
    /// <returns>List of drivers specified on the command line</returns>
    private PackageNode[] FindProducts(ComponentCatalog2 installation)
    {
        // Results keep the order of the command-line strings, and no duplicates are removed. If
        // the same GUID is given twice, the array has length 2, so Install and IsInstalled then
        // fail with ExactlyOneProductNeeded.
        System.Collections.Generic.List<PackageNode> products = new System.Collections.Generic.List<PackageNode>();
        foreach (string product_string in configuration.GetProducts())
        {
            Guid guid;

            // parse GUID
            try
            {
                // The Guid constructor throws FormatException for any text that is not in a GUID
                // layout. That case sends the string down the name-and-version path instead.
                guid = new Guid(product_string);
            }
            catch (FormatException)
            {
                guid = Guid.Empty;
            }

            PackageNode product;
            if (guid != Guid.Empty)
            {
                // it's a GUID
                product = installation.FindById(guid, true);
            }
            else
            {
                // it must be a name (with maybe a version)
                System.Text.RegularExpressions.Regex regex =
                    new System.Text.RegularExpressions.Regex(StringTable.GetString(289377678));
                // The pattern comes from the string table. The code reads one named group as the
                // driver name, which is trimmed, and another as an optional version string.
                System.Text.RegularExpressions.Match match = regex.Match(product_string);
                if (match.Success)
                {
                    string driver_name = match.Groups[StringTable.GetString(289382817)].Value.Trim();
                    System.Version product_version;
                    // An empty version group leaves the version null, so FindByName receives only
                    // the name.
                    if (!string.IsNullOrEmpty(match.Groups[StringTable.GetString(289388910)].Value))
                    {
                        try
                        {
                            // System.Version needs two to four numeric parts. For example, "2.1"
                            // parses, but "2" or "2.x" throws and is reported as ProductNotFound.
                            product_version = new Version(match.Groups[StringTable.GetString(289388910)].Value);
                        }
                        catch (Exception)
                        {
                            throw new DriverInstallException(
                                StringTable.GetString(289377764),
                                DriverInstaller.ErrorCode.ProductNotFound);
                        }
                    }
                    else
                    {
                        product_version = null;
                    }
                    product = installation.FindByName(driver_name, product_version, true);
                }
                else
                {
                    // Text that is neither a GUID nor matched by the pattern fails the whole
                    // lookup.
                    throw new DriverInstallException(
                        StringTable.GetString(289377280),
                        DriverInstaller.ErrorCode.ProductNotFound);
                }
            }
            // The first string that cannot be resolved aborts the loop. Products already found for
            // earlier strings are discarded along with it.
            if (product == null)
            {
                throw new DriverInstallException(
                    string.Format(StringTable.GetString(289377365), product_string),
                    DriverInstaller.ErrorCode.ProductNotFound);
            }

            products.Add(product);
        }

        // Empty only when no product strings were supplied, because every unresolved string throws
        // before this point. Each caller decides how many products it requires.
        return products.ToArray();
    }

    /// <summary>
    /// Finds the devices matching the devices requested on the command line
    /// </summary>
    /// <param name="installation">Installation to query</param>
    /// <returns>Devices matching the lookup criteria</returns>
    private Component[] FindDevices(ComponentCatalog2 installation)
    {
        // Each device string is either a class selector, marked by a prefix, or a device key name.
        // A device reached through several selectors is added once, at its first position.
        System.Collections.Generic.List<Component> devices = new System.Collections.Generic.List<Component>();
        foreach (string device_string in configuration.GetDevices())
        {
            // The class name is everything after the first character.
            if (device_string.StartsWith(StringTable.GetString(289380571)))
            {
                string device_class = device_string.Substring(1);
                // The three class checks are separate ifs rather than else-ifs, and each
                // comparison ignores case. A class name that matches none of the friendly names
                // adds nothing and raises no error here.
                if (string.Compare(device_class, ComponentCatalog2.GetFriendlyName(RegisteredProvider.ProviderId), true) == 0)
                {
                    // USB device
                    if (installation.GetDevices().ContainsKey(RegisteredProvider.ProviderId))
                    {
                        // The ContainsKey guard above keeps a class with no devices in the catalog
                        // from throwing on the dictionary lookup.
                        foreach (Component usb_device in installation.GetDevices()[RegisteredProvider.ProviderId])
                        {
                            if (!devices.Contains(usb_device))
                            {
                                devices.Add(usb_device);
                            }
                        }
                    }
                }
                if (string.Compare(device_class, ComponentCatalog2.GetFriendlyName(MachineRegistration.ClassId), true) == 0)
                {
                    // PCI device
                    if (installation.GetDevices().ContainsKey(MachineRegistration.ClassId))
                    {
                        foreach (Component pci_device in installation.GetDevices()[MachineRegistration.ClassId])
                        {
                            if (!devices.Contains(pci_device))
                            {
                                devices.Add(pci_device);
                            }
                        }
                    }
                }
                if (string.Compare(device_class, ComponentCatalog2.GetFriendlyName(ToolIds.NetClassId), true) == 0)
                {
                    // ethernet device
                    if (installation.GetDevices().ContainsKey(ToolIds.NetClassId))
                    {
                        foreach (Component ethernet_device in installation.GetDevices()[ToolIds.NetClassId])
                        {
                            if (!devices.Contains(ethernet_device))
                            {
                                devices.Add(ethernet_device);
                            }
                        }
                    }
                }
            }
            else
            {
                // Key names are compared with ==, so the match is exact and case-sensitive. A key
                // that matches no installed device adds nothing, and only the empty-result checks
                // in the callers catch it.
                foreach (Component installed_device in installation.GetAllDevices())
                {
                    if (installed_device.GetKeyName() == device_string)
                    {
                        if (!devices.Contains(installed_device))
                        {
                            devices.Add(installed_device);
                        }
                        // Only the first device with this key name is taken.
                        break;
                    }
                }
            }
        }
        return devices.ToArray();
    }

    /// <summary>
    /// Prints the info
    /// </summary>
    /// <param name="installation">The installation to be queried</param>
    /// <returns>Error code</returns>
    private DriverInstaller.ErrorCode PrintInfo(ComponentCatalog2 installation)
    {
        // The single InfoAction runs through the same resolver as the other commands. Its reboot
        // flag is ignored, and the result comes from the action's own error code.
        InfoAction info = new InfoAction(installation);

        // formatting and output 
        DependencyResolver resolver = new DependencyResolver();
        resolver.Add(info);

        bool rebootRequired;
        resolver.RunAll(out rebootRequired);

        return info.getErrorCode();
    }

    /// <summary>
    /// Installs a product on one or more devices
    /// </summary>
    /// <param name="installation">Installation to use</param>
    /// <returns>Error code</returns>
    private DriverInstaller.ErrorCode InstallProduct(ComponentCatalog2 installation)
    {
        // Devices are resolved before products. When both are missing or wrong, DeviceNeeded is
        // therefore reported before any product error.
        Component[] devices = FindDevices(installation);
        if (devices.Length == 0)
        {
            System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289377394)));
            throw new DriverInstallException(DriverInstaller.ErrorCode.DeviceNeeded);
        }

        PackageNode[] products = FindProducts(installation);
        // Exactly one product is allowed. Zero or several, including the same product named twice,
        // give ExactlyOneProductNeeded.
        if (products.Length != 1)
        {
            throw new DriverInstallException(DriverInstaller.ErrorCode.ExactlyOneProductNeeded);
        }

        DependencyResolver resolver = new DependencyResolver();
        // The operation type is chosen from each device's runtime type. All operations are queued
        // first and run together by RunAll.
        foreach (Component device in devices)
        {
            ResolvedReference operation;
            if (device is RegisteredProvider)
            {
                // USB driver
                operation = new DriverFileCopyAction((RegisteredProvider)device, products[0]);
            }
            else if (device is MachineRegistration)
            {
                // PCI driver
                operation = new DriverInstallTask((MachineRegistration)device, products[0]);
                ((DriverInstallTask)operation).SetRetryEnabled(configuration.GetRetry());
            }
            else if (device is ToolIds)
            {
                operation = new DriverInstallAction((ToolIds)device, products[0]);
            }
            else
            {
                // This plain Exception is not a DriverInstallException, so Execute maps it to
                // UnknownError.
                throw new Exception(string.Format(StringTable.GetString(289377440), device.GetType()));
            }
            resolver.Add(operation);
        }

        bool rebootRequired;
        // The reboot flag is not used by this command.
        resolver.RunAll(out rebootRequired);

        DriverInstaller.ErrorCode errorCode = DriverInstaller.ErrorCode.Success;
        // The first failing operation, in the order GetOperations returns them, decides the
        // result. For example, if the second and third operations fail, only the second one's code
        // is returned.
        foreach (ResolvedReference operation in resolver.GetOperations())
        {
            if (operation.getErrorCode() != DriverInstaller.ErrorCode.Success)
            {
                errorCode = operation.getErrorCode();
                break;
            }
        }

        return errorCode;
    }

    /// <summary>
    /// Checks whether a product is installed on one or more devices.
    /// </summary>
    /// <param name="installation">Installation to be used</param>
    /// <returns>Error code</returns>
    private DriverInstaller.ErrorCode CheckInstalled(ComponentCatalog2 installation)
    {
        // The device and product checks run in the same order as in InstallProduct, with the same
        // error codes.
        Component[] devices = FindDevices(installation);
        if (devices.Length == 0)
        {
            System.Diagnostics.Trace.WriteLine(string.Format(StringTable.GetString(289377473)));
            throw new DriverInstallException(DriverInstaller.ErrorCode.DeviceNeeded);
        }

        PackageNode[] products = FindProducts(installation);
        if (products.Length != 1)
        {
            throw new DriverInstallException(DriverInstaller.ErrorCode.ExactlyOneProductNeeded);
        }

        bool result = true;
        foreach (Component device in devices)
        {
            bool found = false;
            // A device passes when its owner equals, by Equals, any of the single product's files.
            foreach (ComClassInfo compatible_driver in products[0].GetFiles())
            {
                if (compatible_driver.Equals(device.GetOwner()))
                {
                    found = true;
                    break;
                }
            }
            // Every device must pass. The first one that does not stops the loop, and the result
            // is returned as a code rather than thrown.
            if (!found)
            {
                result = false;
                break;
            }
        }

        if (result)
        {
            return DriverInstaller.ErrorCode.Success;
        }
        else
        {
            return DriverInstaller.ErrorCode.ProductNotInstalledOnDevice;
        }
    }

    /// <summary>
    /// Adds one or more products
    /// </summary>
    /// <param name="installation">Installation to be used</param>
    /// <returns>Error code</returns>
    private DriverInstaller.ErrorCode AddProducts(ComponentCatalog2 installation)
    {
        // FindProducts throws for unknown products, so this check only covers the case where no
        // product was given.
        PackageNode[] products = FindProducts(installation);
        if (products.Length == 0)
        {
            throw new DriverInstallException(DriverInstaller.ErrorCode.ProductNeeded);
        }

        DependencyResolver resolver = new DependencyResolver();
        foreach (PackageNode product in products)
        {
            // One DeviceInstallAction is created per product. All of them are queued before RunAll
            // executes any.
            DeviceInstallAction operation =
                new DeviceInstallAction(product);
            resolver.Add(operation);
        }

        bool rebootRequired;
        resolver.RunAll(out rebootRequired);

        // As in InstallProduct, the first non-success code in operation order is returned and the
        // reboot flag is ignored.
        DriverInstaller.ErrorCode errorCode = DriverInstaller.ErrorCode.Success;
        foreach (ResolvedReference operation in resolver.GetOperations())
        {
            if (operation.getErrorCode() != DriverInstaller.ErrorCode.Success)
            {
                errorCode = operation.getErrorCode();
                break;
            }
        }

        return errorCode;
    }

    /// <summary>
    /// Removes one or more products
    /// </summary>
    /// <param name="installation">Installation to be used</param>
    /// <returns>Error code</returns>
    private DriverInstaller.ErrorCode RemoveProducts(ComponentCatalog2 installation)
    {
        PackageNode[] products = this.FindProducts(installation);
        if (products.Length == 0)
        {
            throw new DriverInstallException(DriverInstaller.ErrorCode.ProductNeeded);
        }

        DependencyResolver resolver = new DependencyResolver();
        foreach (PackageNode product in products)
        {
            // The force flag from the options is passed to every removal operation.
            DriverRemoveAction operation =
                new DriverRemoveAction(product, configuration.GetForce());
            resolver.Add(operation);
        }

        bool rebootRequired;
        resolver.RunAll(out rebootRequired);

        DriverInstaller.ErrorCode errorCode = DriverInstaller.ErrorCode.Success;
        foreach (ResolvedReference operation in resolver.GetOperations())
        {
           if (operation.getErrorCode() != DriverInstaller.ErrorCode.Success)
            {
                errorCode = operation.getErrorCode();
                break;
            }
        }

        // RebootRequired replaces only a successful result. If any removal failed, that failure's
        // code is returned even when a reboot was also flagged.
        if (errorCode == DriverInstaller.ErrorCode.Success)
        {
            if (rebootRequired)
            {
                return DriverInstaller.ErrorCode.RebootRequired;
            }
        }

        return errorCode;
    }
}
