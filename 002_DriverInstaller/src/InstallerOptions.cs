using System;
using System.Collections.Generic;

/// <summary>
/// The command line of the program, parsed. Syntax:
/// <code>
/// command [--product PRODUCT]... [--device DEVICE]... [--retry] [--force]
/// </code>
/// command is one of info, install, isinstalled, add, remove, exists (case ignored); PRODUCT is a
/// product code or a product name with an optional version; DEVICE is a device identifier (its instance
/// id) or a device class; --retry lets an install on a network adapter raise the stored limit of
/// network filter drivers when it is reached; --force makes remove take a package out even while
/// devices use it. uninstall is read but rejected, and a command line that does not follow the syntax
/// gives the command Unknown; the dispatcher rejects both.
/// Examples:
/// <code>
/// info
/// exists --product {B132E084-4379-4cb5-8DB2-24E0D3950FCF}
/// install --device PCI\VEN_8086&amp;DEV_10D3\3&amp;11583659&amp;0&amp;C8 --product {B132E084-4379-4cb5-8DB2-24E0D3950FCF} --retry
/// isinstalled --device PCI\VEN_8086&amp;DEV_10D3\3&amp;11583659&amp;0&amp;C8 --product {B132E084-4379-4cb5-8DB2-24E0D3950FCF}
/// add --product {B132E084-4379-4cb5-8DB2-24E0D3950FCF}
/// remove --product {B132E084-4379-4cb5-8DB2-24E0D3950FCF} --force
/// </code>
/// </summary>
public sealed class InstallerOptions
{
    private DriverInstaller.Command command = DriverInstaller.Command.Unknown;
    private List<string> products = new List<string>();
    private List<string> devices = new List<string>();
    private bool retry;
    private bool force;

    public InstallerOptions(string[] args)
    {
        if (args == null || args.Length == 0 || !TryParseCommand(args[0], out command))
        {
            command = DriverInstaller.Command.Unknown;
            return;
        }
        for (int i = 1; i < args.Length; i++)
        {
            string option = args[i];
            if (option == "--product" && i + 1 < args.Length)
            {
                products.Add(args[++i]);
            }
            else if (option == "--device" && i + 1 < args.Length)
            {
                devices.Add(args[++i]);
            }
            else if (option == "--retry")
            {
                retry = true;
            }
            else if (option == "--force")
            {
                force = true;
            }
            else
            {
                command = DriverInstaller.Command.Unknown;
                return;
            }
        }
    }

    /// <summary>
    /// The command to run.
    /// </summary>
    public DriverInstaller.Command GetCommand()
    {
        return command;
    }

    /// <summary>
    /// The products, in command line order.
    /// </summary>
    public string[] GetProducts()
    {
        return products.ToArray();
    }

    /// <summary>
    /// The devices, in command line order.
    /// </summary>
    public string[] GetDevices()
    {
        return devices.ToArray();
    }

    /// <summary>
    /// The remove option (--force).
    /// </summary>
    public bool GetForce()
    {
        return force;
    }

    /// <summary>
    /// The retry option (--retry).
    /// </summary>
    public bool GetRetry()
    {
        return retry;
    }

    /// <summary>
    /// Reads a command word; Unknown itself is not a command.
    /// </summary>
    private static bool TryParseCommand(string word, out DriverInstaller.Command value)
    {
        foreach (DriverInstaller.Command candidate in Enum.GetValues(typeof(DriverInstaller.Command)))
        {
            if (candidate != DriverInstaller.Command.Unknown && string.Compare(candidate.ToString(), word, StringComparison.OrdinalIgnoreCase) == 0)
            {
                value = candidate;
                return true;
            }
        }
        value = DriverInstaller.Command.Unknown;
        return false;
    }
}
