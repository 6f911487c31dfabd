using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// The main window: the device grid, filled from the catalog when the window opens. The context
/// menu of the grid and the drop-down button of its driver column offer the discovered packages
/// (and no driver, for network devices) for the selected devices; a choice queues one operation
/// per device, rows with a pending change are greyed, and Install runs the queued operations and
/// shows their result.
/// </summary>
public sealed class MainWindow : Form
{
    private ComponentCatalog2 catalog = new ComponentCatalog2();
    private DriverListGrid grid = new DriverListGrid();
    private Button installButton = new Button();
    /// <summary>
    /// The operation chosen for each device; a later choice replaces the earlier one.
    /// </summary>
    private Dictionary<Component, ResolvedReference> choices = new Dictionary<Component, ResolvedReference>();
    /// <summary>
    /// The devices the open menu was built for.
    /// </summary>
    private Component[] menuDevices;

    public MainWindow()
    {
        Text = Application.ProductName;
        ClientSize = new Size(640, 360);

        ContextMenuStrip menu = new ContextMenuStrip();
        menu.Opening += OnMenuOpening;
        grid.SetContextMenu(menu);
        grid.Dock = DockStyle.Fill;

        installButton.Text = "Install";
        installButton.Dock = DockStyle.Bottom;
        installButton.Enabled = false;
        installButton.Click += OnInstallClick;

        Controls.Add(grid);
        Controls.Add(installButton);
        ActiveControl = grid;
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        RefreshDevices();
    }

    /// <summary>
    /// Discovers the packages and devices again and shows the devices, with no choice made.
    /// </summary>
    private void RefreshDevices()
    {
        Cursor = Cursors.WaitCursor;
        try
        {
            catalog.Refresh();
        }
        finally
        {
            Cursor = Cursors.Default;
        }
        choices.Clear();
        grid.LoadProducts(catalog.GetAllDevices());
        ApplyChoices();
    }

    private void ApplyChoices()
    {
        grid.ApplyRowViews(new List<ResolvedReference>(choices.Values).ToArray());
        installButton.Enabled = choices.Count > 0;
    }

    /// <summary>
    /// Fills the menu with the packages discovered for every selected device.
    /// </summary>
    private void OnMenuOpening(object sender, CancelEventArgs e)
    {
        ContextMenuStrip menu = (ContextMenuStrip)sender;
        menu.Items.Clear();
        // Rows without a device (the header) are left out.
        menuDevices = Array.FindAll(grid.GetSelectedProducts() ?? new Component[0], delegate(Component device) { return device != null; });
        if (menuDevices.Length > 0)
        {
            foreach (PackageNode package in GetPackages(menuDevices))
            {
                AddChoice(menu, package.ToString(), package);
            }
            // Only the network driver task knows what to do without a package: it unbinds the
            // filter driver from the adapter.
            if (Array.TrueForAll(menuDevices, delegate(Component device) { return device is MachineRegistration; }))
            {
                if (menu.Items.Count > 0)
                {
                    menu.Items.Add(new ToolStripSeparator());
                }
                AddChoice(menu, "No driver", null);
            }
        }
        e.Cancel = menu.Items.Count == 0;
    }

    private void AddChoice(ContextMenuStrip menu, string text, PackageNode package)
    {
        ToolStripMenuItem item = new ToolStripMenuItem(text);
        item.Tag = package;
        item.Click += OnChoiceClick;
        menu.Items.Add(item);
    }

    /// <summary>
    /// The packages the catalog discovered for the device classes of all the given devices, in
    /// the catalog's order.
    /// </summary>
    private List<PackageNode> GetPackages(Component[] devices)
    {
        EntryMap<Guid, PackageNode[]> entries = catalog.GetPackages();
        List<PackageNode> packages = null;
        foreach (Component device in devices)
        {
            List<PackageNode> devicePackages = new List<PackageNode>();
            if (entries.ContainsKey(device.GetId()) && entries[device.GetId()] != null)
            {
                devicePackages.AddRange(entries[device.GetId()]);
            }
            if (packages == null)
            {
                packages = devicePackages;
            }
            else
            {
                packages.RemoveAll(delegate(PackageNode package) { return !devicePackages.Contains(package); });
            }
        }
        return packages ?? new List<PackageNode>();
    }

    private void OnChoiceClick(object sender, EventArgs e)
    {
        PackageNode package = (PackageNode)((ToolStripItem)sender).Tag;
        foreach (Component device in menuDevices)
        {
            choices[device] = CreateOperation(device, package);
        }
        ApplyChoices();
    }

    /// <summary>
    /// The operation that installs the package on the device, chosen by the device's bus as the
    /// install command does.
    /// </summary>
    private static ResolvedReference CreateOperation(Component device, PackageNode package)
    {
        if (device is RegisteredProvider)
        {
            return new DriverFileCopyAction((RegisteredProvider)device, package);
        }
        if (device is MachineRegistration)
        {
            return new DriverInstallTask((MachineRegistration)device, package);
        }
        if (device is ToolIds)
        {
            return new DriverInstallAction((ToolIds)device, package);
        }
        throw new InvalidOperationException(string.Format(StringTable.GetString(289377440), device.GetType()));
    }

    /// <summary>
    /// Runs the chosen operations, shows the result of each, then discovers the devices again.
    /// </summary>
    private void OnInstallClick(object sender, EventArgs e)
    {
        DependencyResolver resolver = new DependencyResolver();
        foreach (ResolvedReference operation in choices.Values)
        {
            resolver.Add(operation);
        }

        bool rebootRequired;
        Cursor = Cursors.WaitCursor;
        try
        {
            resolver.RunAll(out rebootRequired);
        }
        finally
        {
            Cursor = Cursors.Default;
        }

        StringBuilder result = new StringBuilder();
        bool success = true;
        foreach (ResolvedReference operation in resolver.GetOperations())
        {
            result.Append(operation.GetDisplayName()).Append(": ").Append(operation.getErrorCode());
            if (!string.IsNullOrEmpty(operation.GetErrorMessage()))
            {
                result.Append(" (").Append(operation.GetErrorMessage()).Append(")");
            }
            result.AppendLine();
            success &= operation.getErrorCode() == DriverInstaller.ErrorCode.Success;
        }
        if (rebootRequired)
        {
            result.AppendLine().AppendLine("A reboot is required to complete the installation.");
        }
        MessageBox.Show(this, result.ToString(), Text, MessageBoxButtons.OK, success ? MessageBoxIcon.Information : MessageBoxIcon.Warning);

        RefreshDevices();
    }
}
