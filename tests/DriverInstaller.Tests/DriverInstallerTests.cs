using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Code = DriverInstaller.ErrorCode;

/// <summary>
/// Seeds, in a temporary folder of its own, what discovery reads: Mono's emulated HKEY_LOCAL_MACHINE
/// (MONO_REGISTRY_PATH, set before any registry use), the Windows INF folder (windir) and the install
/// folders of the products. Installed: the universal package (driver INF for the cameras), the SDK with
/// the FireGrab and GigE transport layers as its children. Devices of RegisteredProvider's class: camera
/// 0 runs the universal package's driver (its published oem7.inf has the same content), camera 1 a
/// driver of no package (oem8.inf), camera 2 is not present (no Control subkey).
/// </summary>
public sealed class SeededMachine : IDisposable
{
    public static readonly Guid Universal = new Guid("BAFEB4B3-2F19-48c4-82A6-02C577849635");
    public static readonly Guid Sdk = new Guid("042C3ED3-7F50-43d5-8DC8-A320AE10F19C");
    public static readonly Guid FireGrab = new Guid("53631D87-0BF2-4895-98EB-562698534E9F");
    public static readonly Guid GigE = new Guid("B132E084-4379-4cb5-8DB2-24E0D3950FCF");
    public static readonly Guid NotInstalled = new Guid("0B3B0F92-9B0A-423c-8EE3-70D8BA1CBCCE");
    // Mono lowercases registry key names, so the instance ids read back (and given) are lowercase.
    public const string Camera0 = @"pci\ven_1234&dev_5678\4&1&0";
    public const string Camera1 = @"pci\ven_1234&dev_5678\4&1&1";
    public const string Camera2 = @"pci\ven_1234&dev_5678\4&1&2";
    public const string Inf = "[Version]\nDriverVer=01/02/2020,2.1.0.0\n";

    public readonly string Root = Path.Combine(Path.GetTempPath(), "driverinstaller-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string windir = Environment.GetEnvironmentVariable("windir");

    public SeededMachine()
    {
        string store = Path.Combine(Root, "registry");
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", store);
        // Mono fixes the machine store at first registry use; never write anywhere else (such as /etc).
        FieldInfo used = typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler").GetField("machine_store", BindingFlags.Static | BindingFlags.NonPublic);
        if (used.GetValue(null) != null && (string)used.GetValue(null) != store)
            throw new InvalidOperationException("The registry was used before MONO_REGISTRY_PATH was set.");
        Environment.SetEnvironmentVariable("windir", Path.Combine(Root, "windows"));

        string vimbaX = Path.Combine(Root, "vimbax"), sdk = Path.Combine(Root, "sdk");
        Product(Universal, "Universal Package", "2.1.0", null);
        Key(@"SOFTWARE\ObtaTec Technologies\VimbaX", "InstallDir", vimbaX);
        Product(Sdk, "Vimba SDK", "1.4.0", sdk);
        Product(FireGrab, "FireGrab TL", "1.0.0", Path.Combine(sdk, "firegrab"));
        Product(GigE, "GigE TL", "1.2.0", Path.Combine(sdk, "gige"));
        string driverFolder = Path.Combine(vimbaX, @"Drivers\cl\ObtaTecClDriver.inf");
        Write(Path.Combine(driverFolder, "PCIFireGrabber_Driver_Name"), "driver");
        Write(Path.Combine(driverFolder, "firegrabber_driver_description"), Inf);
        // The GigE file of the universal package lacks its second file, so the package has none for that class.
        Write(Path.Combine(Path.Combine(vimbaX, @"Drivers\ip\garvidex_ip_driver.inf"), @"1_7_0\GARVIDEX_IP_Driver.inf"), "gige");
        Write(Path.Combine(Root, "windows", "INF", "oem7.inf"), Inf);
        Write(Path.Combine(Root, "windows", "INF", "oem8.inf"), "[Version]\nDriverVer=01/02/2020,9.0.0.0\n");

        string cameraClass = RegisteredProvider.ProviderId.ToString("B");
        Device(Camera0, cameraClass, cameraClass + @"\0000", true);
        Device(Camera1, cameraClass, cameraClass + @"\0001", true);
        Device(Camera2, cameraClass, cameraClass + @"\0000", false);
        Key(@"SYSTEM\CurrentControlSet\Control\Class\" + cameraClass + @"\0000", "InfPath", "oem7.inf", "DriverVersion", "2.1.0.0");
        Key(@"SYSTEM\CurrentControlSet\Control\Class\" + cameraClass + @"\0001", "InfPath", "oem8.inf");
        Key(@"SYSTEM\CurrentControlSet\Services\VPI25", "Version", "3.1.0.0");
    }

    /// <summary>
    /// A product as Windows Installer registers it: its code under the upgrade code, its uninstall entry
    /// (with the path of its cached package, which need not exist).
    /// </summary>
    private void Product(Guid upgradeCode, string name, string version, string location)
    {
        Guid productCode = Guid.NewGuid();
        Key(@"SOFTWARE\Classes\Installer\UpgradeCodes\" + Packed(upgradeCode), Packed(productCode), "");
        Key(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode.ToString("B").ToUpperInvariant(),
            "DisplayName", name, "DisplayVersion", version, "InstallLocation", location,
            "LocalPackage", Path.Combine(Root, "windows", "Installer", productCode.ToString("N") + ".msi"));
    }

    private void Device(string instanceId, string deviceClass, string driver, bool present)
    {
        string key = @"SYSTEM\CurrentControlSet\Enum\" + instanceId;
        Key(key, "ClassGUID", deviceClass, "Driver", driver, "DeviceDesc", "Camera " + instanceId.Substring(instanceId.Length - 1));
        if (present)
            Key(key + @"\Control");
    }

    private static void Key(string path, params string[] namesAndValues)
    {
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
                if (namesAndValues[i + 1] != null)
                    key.SetValue(namesAndValues[i], namesAndValues[i + 1]);
            // Written now, so that no delayed write runs after the folder is gone.
            key.Flush();
        }
    }

    private static void Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    /// <summary>
    /// The packed form Windows Installer keeps codes in: the first three groups reversed, then each
    /// byte's two hex digits swapped.
    /// </summary>
    private static string Packed(Guid code)
    {
        string text = code.ToString("N").ToUpperInvariant();
        StringBuilder packed = new StringBuilder();
        foreach (int[] group in new[] { new[] { 0, 8 }, new[] { 8, 4 }, new[] { 12, 4 } })
            for (int i = group[0] + group[1] - 1; i >= group[0]; i--)
                packed.Append(text[i]);
        for (int i = 16; i < 32; i += 2)
            packed.Append(text[i + 1]).Append(text[i]);
        return packed.ToString();
    }

    public ComponentCatalog2 Catalog()
    {
        ComponentCatalog2 catalog = new ComponentCatalog2();
        catalog.Refresh();
        return catalog;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("windir", windir);
        Directory.Delete(Root, true);
    }
}

public class DriverInstallerTests : IClassFixture<SeededMachine>
{
    private readonly SeededMachine machine;

    public DriverInstallerTests(SeededMachine machine)
    {
        this.machine = machine;
    }

    /// <summary>
    /// Runs a command line through the program's entry point; returns the exit code, and what it wrote
    /// to the console and the trace.
    /// </summary>
    private static (Code code, string output) Run(string commandLine)
    {
        StringWriter output = new StringWriter();
        TextWriterTraceListener listener = new TextWriterTraceListener(output);
        TextWriter console = Console.Out;
        Console.SetOut(output);
        Trace.Listeners.Add(listener);
        try
        {
            return ((Code)VimbaXDriverInstaller.Main(commandLine.Split(' ')), output.ToString());
        }
        finally
        {
            Trace.Listeners.Remove(listener);
            Console.SetOut(console);
        }
    }

    private static string Product(Guid code)
    {
        return code.ToString("B");
    }

    [Fact]
    public void Info_ListsTheInstalledPackagesAndThePresentDevices()
    {
        var (code, output) = Run("info");
        Assert.Equal(Code.Success, code);
        Assert.Contains(Product(SeededMachine.Universal), output);
        Assert.Contains(Product(SeededMachine.FireGrab), output);
        Assert.Contains(SeededMachine.Camera0 + "  \"Camera 0\"", output);
        Assert.Contains(SeededMachine.Camera1 + "  \"Camera 1\"", output);
        Assert.DoesNotContain(SeededMachine.Camera2, output);
    }

    [Fact]
    public void Install_NeedsADeviceAndOneFoundProduct_ThenStopsAtDiInstallDriver()
    {
        string camera = " --device " + SeededMachine.Camera0;
        // Good input: the device and product are found; the queued copy action then calls newdev's
        // DiInstallDriver, which does not exist here, and the action reports UnknownError.
        var (code, output) = Run("install" + camera + " --product " + Product(SeededMachine.Universal));
        Assert.Equal(Code.UnknownError, code);
        Assert.Contains("newdev.dll", output);
        Assert.Equal(Code.DeviceNeeded, Run("install --product " + Product(SeededMachine.Universal)).code);
        Assert.Equal(Code.DeviceNeeded, Run("install --device " + SeededMachine.Camera2 + " --product " + Product(SeededMachine.Universal)).code);
        Assert.Equal(Code.ExactlyOneProductNeeded, Run("install" + camera).code);
        Assert.Equal(Code.ExactlyOneProductNeeded, Run("install" + camera + " --product " + Product(SeededMachine.Universal) + " --product " + Product(SeededMachine.GigE)).code);
        Assert.Equal(Code.ProductNotFound, Run("install" + camera + " --product " + Product(SeededMachine.NotInstalled)).code);
    }

    [Fact]
    public void IsInstalled_ComparesTheDevicesDriverWithTheProductsFiles()
    {
        string universal = " --product " + Product(SeededMachine.Universal);
        Assert.Equal(Code.Success, Run("isinstalled --device " + SeededMachine.Camera0 + universal).code);
        Assert.Equal(Code.ProductNotInstalledOnDevice, Run("isinstalled --device " + SeededMachine.Camera1 + universal).code);
        Assert.Equal(Code.ProductNotInstalledOnDevice, Run("isinstalled --device " + SeededMachine.Camera0 + " --device " + SeededMachine.Camera1 + universal).code);
        Assert.Equal(Code.DeviceNeeded, Run("isinstalled" + universal).code);
        Assert.Equal(Code.ExactlyOneProductNeeded, Run("isinstalled --device " + SeededMachine.Camera0 + universal + " --product " + Product(SeededMachine.Sdk)).code);
        Assert.Equal(Code.ProductNotFound, Run("isinstalled --device " + SeededMachine.Camera0 + " --product " + Product(SeededMachine.NotInstalled)).code);
    }

    [Fact]
    public void Add_NeedsFoundProducts_ThenStopsAtSetupCopyOEMInf()
    {
        // Good input: the product's INF is handed to setupapi's SetupCopyOEMInf, which does not exist here.
        var (code, output) = Run("add --product " + Product(SeededMachine.Universal));
        Assert.Equal(Code.UnknownError, code);
        Assert.Contains("setupapi.dll", output);
        Assert.Equal(Code.ProductNeeded, Run("add").code);
        Assert.Equal(Code.ProductNotFound, Run("add --product " + Product(SeededMachine.Universal) + " --product " + Product(SeededMachine.NotInstalled)).code);
    }

    [Fact]
    public void Remove_TakesOutThePublishedCopies_ThenStopsAtSetupUninstallOEMInf()
    {
        // The SDK's packages have no driver file published: nothing to take out.
        Assert.Equal(Code.Success, Run("remove --product " + Product(SeededMachine.Sdk)).code);
        // oem7.inf is the universal package's published INF; setupapi's SetupUninstallOEMInf does not exist here.
        var (code, output) = Run("remove --product " + Product(SeededMachine.Universal) + " --force");
        Assert.Equal(Code.UnknownError, code);
        Assert.Contains("oem7.inf", output);
        Assert.Contains("setupapi.dll", output);
        Assert.Equal(Code.ProductNeeded, Run("remove --force").code);
        Assert.Equal(Code.ProductNotFound, Run("remove --product " + Product(SeededMachine.NotInstalled)).code);
    }

    [Fact]
    public void Exists_FindsProductsByCode_IncludingTheChildrenOfAnInstallation()
    {
        Assert.Equal(Code.Success, Run("exists --product " + Product(SeededMachine.Universal) + " --product " + Product(SeededMachine.FireGrab)).code);
        Assert.Equal(Code.ProductNeeded, Run("exists").code);
        Assert.Equal(Code.ProductNotFound, Run("exists --product " + Product(SeededMachine.NotInstalled)).code);
        // A name is read with the pattern of the hidden text 289377678; its opaque key matches no name.
        Assert.Equal(Code.ProductNotFound, Run("exists --product Universal").code);
    }

    [Fact]
    public void UninstallAndUnknownWords_AreRejectedAsUnknownCommand()
    {
        Assert.Equal(Code.UnknownCommand, Run("uninstall --product " + Product(SeededMachine.Universal)).code);
        Assert.Equal(Code.UnknownCommand, Run("update").code);
        Assert.Equal(Code.UnknownCommand, Run("exists --products " + Product(SeededMachine.Universal)).code);
    }

    private sealed class VersionedDevice : ProviderBase
    {
        public VersionedDevice(string version) : base(Guid.Empty)
        {
            owner = version == null ? null : new ComClassInfo(Guid.Empty, "driver", "key", new Version(version), null);
        }

        public override string Title() { return null; }
        public override string Summary() { return null; }
    }

    [Fact]
    public void ComponentCatalog2_LooksUpProductsByCodeAndByNameAndOrdersByVersion()
    {
        ComponentCatalog2 catalog = machine.Catalog();
        Assert.Equal("Universal Package", catalog.FindById(SeededMachine.Universal, false).GetName());
        // Transport layers of the SDK's folder are its children, found only by a recursive look-up.
        Assert.Null(catalog.FindById(SeededMachine.FireGrab, false));
        Assert.Equal("FireGrab TL", catalog.FindById(SeededMachine.FireGrab, true).GetName());
        Assert.Null(catalog.FindById(SeededMachine.NotInstalled, true));
        Assert.Equal("GigE TL", catalog.FindByName("GigE TL", new Version(1, 2, 0), true).GetName());
        Assert.Null(catalog.FindByName("GigE TL", new Version(1, 2, 1), true));
        Assert.Null(catalog.FindByName("GigE TL", null, true));

        // Without a pattern (the hidden text 289377978) versions compare as text: only values whose text
        // and numeric orders agree are used here.
        Assert.True(ComponentCatalog2.CompareDevices(new VersionedDevice("1.2.0.0"), new VersionedDevice("1.3.0.0")) < 0);
        Assert.True(ComponentCatalog2.CompareDevices(new VersionedDevice("2.0.0.0"), new VersionedDevice("1.3.0.0")) > 0);
        Assert.Equal(0, ComponentCatalog2.CompareDevices(new VersionedDevice("1.2.0.0"), new VersionedDevice("1.2.0.0")));
        Assert.True(ComponentCatalog2.CompareDevices(new VersionedDevice(null), new VersionedDevice("0.0.0.0")) < 0);
        Assert.True(ComponentCatalog2.CompareDevices(null, new VersionedDevice(null)) < 0);
    }

    [Fact]
    public void PackageNodeAndProductDriver_MatchDriverFilesByClassAndContent()
    {
        ComponentCatalog2 catalog = machine.Catalog();
        PackageNode universal = catalog.FindById(SeededMachine.Universal, false);
        string inf = Path.Combine(machine.Root, "windows", "INF");
        ComClassInfo file = universal.FindFileAtPath(RegisteredProvider.ProviderId, Path.Combine(inf, "oem7.inf"));
        Assert.EndsWith("firegrabber_driver_description", file.Key());
        Assert.Same(file, universal.FindFileById(RegisteredProvider.ProviderId));
        Assert.Null(universal.FindFileAtPath(RegisteredProvider.ProviderId, Path.Combine(inf, "oem8.inf")));
        Assert.Null(universal.FindFileAtPath(MachineRegistration.ClassId, Path.Combine(inf, "oem7.inf")));
        Assert.Null(universal.FindFileAtPath(RegisteredProvider.ProviderId, Path.Combine(inf, "oem9.inf")));
        // A product's driver file needs its second file as well.
        Assert.Null(universal.FindFileById(MachineRegistration.ClassId));
        // The device runs the matched file; the other camera's driver is of no package.
        Component[] cameras = catalog.GetDevices()[RegisteredProvider.ProviderId];
        Assert.Equal(file, Array.Find(cameras, device => device.GetKeyName() == SeededMachine.Camera0).GetOwner());
        Assert.Null(Array.Find(cameras, device => device.GetKeyName() == SeededMachine.Camera1).GetOwner());
    }

    [Fact]
    public void InstallLocator_TakesThePackageVersionFromTheServiceAndTheFileVersionFromTheExchangeFile()
    {
        // The plug-in file names are hidden texts (289394250, 289394259): the files carry their keys.
        Func<int, string> key = id => (string)typeof(InstallLocator).Assembly.GetType("StringTable").GetMethod("GetString").Invoke(null, new object[] { id });
        string folder = Path.Combine(machine.Root, "locator");
        string plugins = Path.Combine(folder, "Protocol_Plugins");
        Directory.CreateDirectory(plugins);
        File.WriteAllText(Path.Combine(plugins, key(289394250)), "driver");
        string exchange = typeof(Assert).Assembly.Location;
        File.Copy(exchange, Path.Combine(plugins, key(289394259)));

        InstallLocator locator = new InstallLocator(folder);
        Assert.Equal(new Version(3, 1, 0, 0), locator.GetVersion());
        ComClassInfo file = Assert.Single(locator.GetFiles());
        FileVersionInfo expected = FileVersionInfo.GetVersionInfo(exchange);
        Assert.Equal(new Version(expected.FileMajorPart, expected.FileMinorPart, expected.FileBuildPart, expected.FilePrivatePart), file.Version());
        Assert.NotEqual(new Version(0, 0, 0, 0), file.Version());
        Assert.Equal(ToolIds.NetClassId, file.Id());

        // Without an exchange file the version is read from the driver file's text: the first entry
        // after a product version line, comments skipped, with its optional revision.
        plugins = Path.Combine(machine.Root, "textlocator", "Protocol_Plugins");
        Directory.CreateDirectory(plugins);
        File.WriteAllText(Path.Combine(plugins, key(289394213)), "Product Version\n// 1:1:1:1\n\"= 2:5:7:9\"\n");
        file = Assert.Single(new InstallLocator(Path.GetDirectoryName(plugins)).GetFiles());
        Assert.Equal(new Version(2, 5, 7, 9), file.Version());
    }

    private sealed class FailingPackage : PackageNode
    {
        private readonly Exception failure;

        public FailingPackage(Exception failure)
        {
            this.failure = failure;
        }

        public override ComClassInfo FindFileById(Guid id)
        {
            throw failure;
        }
    }

    private static Code FailWith(MachineRegistration adapter, Exception failure)
    {
        DriverInstallTask task = new DriverInstallTask(adapter, new FailingPackage(failure));
        task.Run(out bool rebootRequired);
        return task.getErrorCode();
    }

    [Fact]
    public void DriverInstallTask_MapsFailuresToErrorCodes()
    {
        // Network adapters come from the network configuration (COM), which does not run here.
        MachineRegistration adapter = (MachineRegistration)FormatterServices.GetUninitializedObject(typeof(MachineRegistration));
        GC.SuppressFinalize(adapter);

        // Queued as install queues it, the task stops at ole32's CoCreateInstance of the network configuration.
        DependencyResolver queue = new DependencyResolver();
        queue.Add(new DriverInstallTask(adapter, machine.Catalog().FindById(SeededMachine.GigE, true)));
        StringWriter trace = new StringWriter();
        TextWriterTraceListener listener = new TextWriterTraceListener(trace);
        Trace.Listeners.Add(listener);
        try
        {
            queue.RunAll(out bool rebootRequired);
        }
        finally
        {
            Trace.Listeners.Remove(listener);
        }
        Assert.Equal(Code.UnknownError, queue.GetOperations()[0].getErrorCode());
        Assert.Equal(InstallStatus.Failed, queue.GetOperations()[0].getInstallStatus());
        Assert.Contains("ole32", trace.ToString());

        const int NoWriteLock = unchecked((int)0x8004A024), MaxFilterLimit = unchecked((int)0x8004A029);
        Assert.Equal(Code.ProductNotFound, FailWith(adapter, new DriverInstallException(Code.ProductNotFound)));
        Assert.Equal(Code.NetworkConfigInterfaceLocked, FailWith(adapter, new Exception("", new COMException("", NoWriteLock))));
        Assert.Equal(Code.MaxNetworkFilterDriversReached, FailWith(adapter, new Exception("", new COMException("", MaxFilterLimit))));
        Assert.Equal(Code.UnknownError, FailWith(adapter, new Exception("", new COMException("", unchecked((int)0x8004A025)))));
        // Only a wrapped COMException is mapped.
        Assert.Equal(Code.UnknownError, FailWith(adapter, new COMException("", NoWriteLock)));
    }

    private static int RowOf(DriverListGrid grid, string instanceId)
    {
        for (int row = grid.FixedRows; row < grid.RowsCount; row++)
            if (grid[row, (int)DriverListGrid.Column.Location].GetCellContext().GetDisplayText() == instanceId)
                return row;
        throw new Xunit.Sdk.XunitException(instanceId + " is not listed");
    }

    [Fact]
    public void MainWindow_ListsTheDevices_SelectsAll_AndQueuesAChosenPackage()
    {
        using (MainWindow window = new MainWindow())
        {
            // Opening the window discovers the devices and lists the present ones.
            window.Show();
            DriverListGrid grid = null;
            Button install = null;
            foreach (Control control in window.Controls)
            {
                grid = control as DriverListGrid ?? grid;
                install = control as Button ?? install;
            }
            Assert.Equal(grid.FixedRows + 2, grid.RowsCount);
            int camera0 = RowOf(grid, SeededMachine.Camera0), camera1 = RowOf(grid, SeededMachine.Camera1);
            Assert.Equal("Camera 0", grid[camera0, (int)DriverListGrid.Column.Name].GetCellContext().GetDisplayText());
            // The driver source is the package of the device's driver; its tooltip names that driver.
            PackageNode universal = machine.Catalog().FindById(SeededMachine.Universal, true);
            Assert.Equal(universal.ToString(), grid[camera0, (int)DriverListGrid.Column.DriverSource].GetCellContext().GetDisplayText());
            Assert.Contains("PCIFireGrabber_Driver_Name", grid[camera0, (int)DriverListGrid.Column.DriverSource].ToolTipText);
            Assert.Null(grid[camera1, (int)DriverListGrid.Column.DriverSource].ToolTipText);
            Assert.False(install.Enabled);

            // Ctrl+A selects every device row.
            typeof(DriverListGrid).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new KeyEventArgs(Keys.Control | Keys.A) });
            Assert.Equal(2, grid.GetSelectedProducts().Length);

            // The context menu of camera 1 offers the packages of its class; a choice queues an
            // install for it, which greys its row and enables Install.
            grid.Selection.ResetSelection();
            grid.Selection.SetRowSelected(camera1, true);
            grid.GetContextMenu().Show(grid, Point.Empty);
            ToolStripItem choice = null;
            foreach (ToolStripItem item in grid.GetContextMenu().Items)
                if (item.Text == universal.ToString())
                    choice = item;
            grid.GetContextMenu().Close();
            choice.PerformClick();
            Assert.True(install.Enabled);
            Assert.Equal(SystemColors.GrayText, grid[camera1, (int)DriverListGrid.Column.Name].GetView().ForeColor);
            Assert.NotEqual(SystemColors.GrayText, grid[camera0, (int)DriverListGrid.Column.Name].GetView().ForeColor);
        }
    }

    [Fact]
    public void DetailedException2_KeepsItsTraceThroughSerialization()
    {
        DetailedException2 error = new DetailedException2("failed");
        // Set as the constructor with a data key sets them (it reads them from an installer database).
        typeof(DetailedException2).GetField("m_exAPITraceReturnCodes", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(error, new System.Collections.Generic.List<string> { "name" });
        typeof(DetailedException2).GetField("m_exAPITraceValues", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(error, new System.Collections.Generic.List<int> { 5 });
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        formatter.Serialize(stream, error);
        stream.Position = 0;
        DetailedException2 copy = (DetailedException2)formatter.Deserialize(stream);
        Assert.Equal(new[] { "name" }, copy.GetErrorNames());
        Assert.Equal(new[] { 5 }, copy.GetErrorCodes());
    }

    [Fact]
    public void FormatHelper_FilterLiteralsMatchUnderAnyCultureAndMatchSearchTextLiterally()
    {
        System.Data.DataTable table = new System.Data.DataTable { Locale = System.Globalization.CultureInfo.InvariantCulture };
        table.Columns.Add("D", typeof(DateTime));
        table.Columns.Add("C");
        DateTime date = new DateTime(2020, 3, 5, 14, 7, 9);
        table.Rows.Add(date, "a*b[1]");
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // Finnish separates the parts of dates and times with dots.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fi-FI");
        try
        {
            Assert.Single(table.Select(FormatHelper.FormatEquals("D", date)));
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
        // An asterisk in the middle and an unmatched bracket are searched for as they are.
        Assert.Single(table.Select(FormatHelper.FormatLike("C", "*b[")));
        Assert.Single(table.Select(FormatHelper.FormatStartsWith("C", "a*b[")));
    }

    [Fact]
    public void ParsedDictionary_ReadsAFormatWithoutPiecesAsEmpty()
    {
        Assert.Equal(0, new ParsedDictionary(" ").Count);
    }

    private enum NoValues { }

    [Fact]
    public void CellEditorFactory_EmptyStandardValuesGiveTheConverterEditor()
    {
        Assert.IsType<ConverterCellEditor>(CellEditorFactory.CreateDefaultEditor(typeof(NoValues)));
    }

    [Fact]
    public void ControllerList_PassesEventsOnBeforeAnyToolIsAdded()
    {
        Assert.True(new ControllerList().CanDeactivate(default(GridCellContext), EventArgs.Empty));
    }

    [Fact]
    public void GridRangeSelector_NoRowsBelowTheFixedRowsGiveNoRange()
    {
        using (SourceGrid.Grid grid = new SourceGrid.Grid())
        {
            grid.ColumnsCount = 3;
            grid.Rows.Insert(0);
            grid.FixedRows = 1;
            Assert.True(new GridRangeSelector().GetSelectionRange(grid).IsEmpty());
        }
    }

    [Fact]
    public void ScrollHostPanel_PageLineAndToStopAtTheLastReachableValue()
    {
        using (SourceGrid.Grid grid = new SourceGrid.Grid())
        {
            grid.Size = new Size(100, 100);
            grid.ColumnsCount = 5;
            for (int i = 0; i < 30; i++)
                grid.Rows.Insert(0);
            VScrollBar v = grid.GetVerticalScrollBar();
            HScrollBar h = grid.GetHorizontalScrollBar();
            // What a user reaches with the bars: Maximum - LargeChange + 1.
            int lastV = v.Maximum - v.LargeChange + 1, lastH = h.Maximum - h.LargeChange + 1;
            for (int i = 0; i < 20; i++)
            {
                grid.ScrollVerticalPageDown();
                grid.ScrollHorizontalPageRight();
            }
            Assert.Equal(lastV, v.Value);
            Assert.Equal(lastH, h.Value);
            Assert.True(grid.IsVerticalScrolledToEnd());
            grid.ScrollVerticalLineDown();
            grid.ScrollHorizontalLineRight();
            Assert.Equal(lastV, v.Value);
            Assert.Equal(lastH, h.Value);
            grid.ScrollVerticalTo(v.Maximum);
            Assert.Equal(lastV, v.Value);
        }
    }

    [Fact]
    public void GigETLAndUsbTL_ChooseTheDriverOfTheOperatingSystemNotOfTheProcess()
    {
        // A 32 bit process on 64 bit Windows sees x86 here; the OS of the test machine is 64 bit, and
        // only the 64 bit driver files exist.
        string architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
        PackageRecord record = Assert.Single(PackageRecord.FindRelated(SeededMachine.GigE.ToString()));
        string folder = record.getInstallDir(), gige = Path.Combine(folder, @"Drivers\queasyGrab 0.2.6.21 (64Bit)\FireGrab.inf");
        string[] files = { Path.Combine(gige, @"1_7_0\GARVIDEX_IP_Driver.inf"), Path.Combine(gige, @"Disable_VimbaXIPDriver\GARVIDEX_IP_Driver.inf"),
            Path.Combine(folder, "Disable_VimbaX_CLDriver", @"Drivers\cl\ObtaTecClDriver.inf"), Path.Combine(folder, "Disable_VimbaX_CLDriver", "ObtaTecLegacyDevice_0") };
        try
        {
            Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "x86");
            foreach (string file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "driver");
            }
            MethodInfo add = typeof(ProductDriver).GetMethod("AddDriverPackages", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (ProductDriver layer in new ProductDriver[] { new DriverInstaller.GigETL(record, DateTime.Now), new DriverInstaller.UsbTL(record, DateTime.Now) })
            {
                add.Invoke(layer, null);
                Assert.Single(layer.GetFiles());
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", architecture);
            foreach (string file in files)
                File.Delete(file);
        }
    }

    [Fact]
    public void ImageByteConverter_RefusesTextWithoutATypeConverter()
    {
        // Without a type converter, text for an int value is refused, not handed to a null converter.
        Assert.Throws<ApplicationException>(() => new ImageByteConverter(typeof(int), null).ObjectToValue("5"));
    }
}
