/*
 * Collects general helpers for a driver installer and its grid-based UI. DeviceHandle opens a
 * device and sends control codes, copying managed arrays or structures into unmanaged memory for
 * each call and back out afterwards. Alongside it sit a reflection lookup from enum values to
 * their Description text, a shell special-folder path query, and an install action that adds every
 * file of a package to the driver store. The grid pieces include value models, a time editor,
 * event argument holders and a tooltip behavior. The rest are conversion helpers driven by
 * formatter events or a TypeConverter, a table descriptor that builds statement text from its
 * fields and key fields, and a wrapper that splits a flag word into its bit groups before calling
 * a native invoker.
 */
using System;

#region 'DeviceHandle' class implementation

/// <summary>
/// Opens a device via CreateFile and sends control codes to it via DeviceIoControl.
/// </summary>
public sealed partial class DeviceHandle : IDisposable
{
    /// <summary>
    /// The enum parameters are marshalled as 32-bit unsigned values. SetLastError lets the
    /// constructor read the failure code with GetLastWin32Error. On failure the function returns
    /// INVALID_HANDLE_VALUE, which the constructor compares against.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CreateFile", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
    private static extern IntPtr CreateFile(
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] string lpFileName,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] DeviceHandle.FileAccessRights dwDesiredAccess,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] DeviceHandle.FileShareMode dwShareMode,
        IntPtr lpSecurityAttributes,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] DeviceHandle.CreationDisposition dwCreationDisposition,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] DeviceHandle.FileFlags dwFlagsAndAttributes,
        IntPtr hTemplateFile);

    /// <summary>
    /// A nonzero return means success, and SendControl treats 0 as failure. No OVERLAPPED structure
    /// is ever passed in this class.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
    private static extern int DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);

    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CloseHandle",
        SetLastError = true)]
    private static extern void CloseHandle(IntPtr handle);

    /// <summary>
    /// -1 is the Win32 INVALID_HANDLE_VALUE. It also serves as the "no open handle" state of
    /// _handle, so ReleaseHandle skips CloseHandle whenever the handle holds it.
    /// </summary>
    public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

    /// <summary>
    /// Opens the device with no security attributes and no template file. If CreateFile fails, a
    /// Win32Exception with the last error code is thrown. _handle still holds the sentinel in that
    /// case, so a later finalizer run closes nothing.
    /// </summary>
    public DeviceHandle(string devicePath, DeviceHandle.FileAccessRights access, DeviceHandle.FileShareMode share, DeviceHandle.CreationDisposition creationDisposition, DeviceHandle.FileFlags flags)
    {
        _handle = CreateFile(devicePath, access, share, IntPtr.Zero, creationDisposition, flags, IntPtr.Zero);
        if (_handle == InvalidHandleValue)
        {
            int iErr = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            throw new System.ComponentModel.Win32Exception(iErr, "kernel.dll->CreateFile() failed.");
        }
    }

    /// <summary>
    /// Runs only when Dispose was never called, because Dispose suppresses finalization. It closes
    /// a handle the caller left open.
    /// </summary>
    ~DeviceHandle()
    {
        ReleaseHandle(false);
    }

    /// <summary>
    /// The caller owns and sizes both unmanaged buffers. When DeviceIoControl returns 0, a
    /// Win32Exception carrying the last error is thrown and nothing is returned normally.
    /// </summary>
    public void SendControl(uint deviceIoControlCode, IntPtr lpInBuffer, Int32 nInBufferSize, IntPtr lpOutBuffer, Int32 nOutBufferSize, out Int32 lpBytesReturned)
    {
        if (DeviceIoControl(_handle, deviceIoControlCode, lpInBuffer, nInBufferSize, lpOutBuffer, nOutBufferSize, out lpBytesReturned, IntPtr.Zero) == 0)
        {
            int dwErr = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            throw new System.ComponentModel.Win32Exception(dwErr);
        }
    }

    /// <summary>
    /// Copies abyInBuffer into fresh unmanaged memory and allocates an output block as long as
    /// abyOutBuffer. After the call, only iBytesReturned bytes are copied back. For example, with a
    /// 16-byte output array and a device that reports 4 bytes, only the first 4 elements change and
    /// the other 12 keep their earlier contents.
    /// </summary>
    public void SendControlBuffers(uint deviceIoControlCode, byte[] abyInBuffer, byte[] abyOutBuffer, out Int32 iBytesReturned)
    {
        // Allocate space for input buffer
        IntPtr lpInBuffer = IntPtr.Zero;
        IntPtr lpOutBuffer = IntPtr.Zero;
        // Both pointers start at IntPtr.Zero, so the finally block frees only what was actually
        // allocated. This holds even if the second allocation or SendControl throws.
        try
        {
            lpInBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(abyInBuffer.Length);
            System.Runtime.InteropServices.Marshal.Copy(abyInBuffer, 0, lpInBuffer, abyInBuffer.Length);

            // Allocate space for return buffer
            lpOutBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(abyOutBuffer.Length);

            // If this throws, the copy-back below is skipped and abyOutBuffer is left as it was.
            SendControl(deviceIoControlCode, lpInBuffer, abyInBuffer.Length, lpOutBuffer, abyOutBuffer.Length, out iBytesReturned);

            // Copy unmanaged buffer into managed return buffer
            System.Runtime.InteropServices.Marshal.Copy(lpOutBuffer, abyOutBuffer, 0, iBytesReturned);
        }
        finally
        {
            // Release the buffers
            if (lpInBuffer != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(lpInBuffer);
                lpInBuffer = IntPtr.Zero;
            }

            if (lpOutBuffer != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(lpOutBuffer);
                lpOutBuffer = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// One unmanaged block of Marshal.SizeOf(buffer) bytes serves as both request and reply. The
    /// object is marshalled in, the device overwrites the block, and a new object of the same
    /// runtime type is built from it. The argument itself is not updated, so callers must use the
    /// return value.
    /// </summary>
    public object SendControlStructure(uint deviceIoControlCode, object buffer, out int iBytesReturned)
    {
        // Allocate buffer
        int iSize = System.Runtime.InteropServices.Marshal.SizeOf(buffer);
        IntPtr pBuffer = IntPtr.Zero;
        try
        {
            // The memory is freshly allocated, so StructureToPtr is given false: there is no
            // earlier structure here whose contents would need releasing first.
            pBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(iSize);

            // Emit IOCTL call
            System.Runtime.InteropServices.Marshal.StructureToPtr(buffer, pBuffer, false);
            // The same pointer and size are passed for input and output, so the device reads the
            // request and writes its reply in place.
            SendControl(deviceIoControlCode, pBuffer, iSize, pBuffer, iSize, out iBytesReturned);

            // Marshal Managed Struct
            return System.Runtime.InteropServices.Marshal.PtrToStructure(pBuffer, buffer.GetType());
        }
        finally
        {
            // Free Unmanaged Memory
            if (pBuffer != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pBuffer);
                pBuffer = IntPtr.Zero;
            }
        }
    }

    #region IDisposable Members

    /// <summary>
    /// Implementation of IDisposable (and for using statements)
    /// </summary>
    public void Dispose()
    {
        // Closes the handle now and suppresses the finalizer, because nothing is left for it to
        // release.
        ReleaseHandle(true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Closes the handle at most once. After the first call _disposed is true and _handle is the
    /// sentinel, so repeated Dispose calls do nothing. _disposed is set even when no handle was
    /// ever opened.
    /// </summary>
    protected void ReleaseHandle(bool disposing)
    {
        if (_disposed == false && _handle != InvalidHandleValue)
        {
            CloseHandle(_handle);
            _handle = InvalidHandleValue;
        }

        _disposed = true;
    }

    #endregion

    /// <summary>
    /// Starts at the sentinel, so an object whose CreateFile failed is never closed.
    /// </summary>
    private IntPtr _handle = InvalidHandleValue;

    private bool _disposed;
}
#endregion

#region 'EnumDescriptions' class implementation

/// <summary>
/// This class contains static helper methods related to enumerations.
/// </summary>
public static class EnumDescriptions<T>
    where T : struct
{
    /// <summary>
    /// Returns the value of 'Description' attribute for the specified enum value.
    /// </summary>
    public static string GetDescription(T value)
    {
        // The struct constraint also admits non-enum value types, so the enum requirement is
        // enforced at run time.
        Type enumType = typeof(T);
        if (enumType.IsEnum == false)
            throw new InvalidOperationException("The specified type is not an enum type.");

        // Looks up the member by the value's ToString name. A value with no single name, such as 3
        // or a flags combination printed as "A, B", matches no member. In that case the method
        // falls through and returns the plain ToString text.
        System.Reflection.MemberInfo[] mi = enumType.GetMember(value.ToString());
        if (mi != null && mi.Length > 0)
        {
            // Only declared attributes are searched (inherit is false), and the first
            // DescriptionAttribute found supplies the text.
            object[] aoAttribute = mi[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            if (aoAttribute != null && aoAttribute.Length > 0)
            {
                System.ComponentModel.DescriptionAttribute description = (System.ComponentModel.DescriptionAttribute)aoAttribute[0];
                return description.Description;
            }
        }
        return value.ToString();
    }

    /// <summary>
    /// Returns an array of strings based on the 'Description' attributes that were assigned to each of
    /// the enum values.
    /// </summary>
    public static string[] GetAllDescriptions()
    {
        Type enumType = typeof(T);
        if (enumType.IsEnum == false)
            throw new InvalidOperationException("The specified type is not an enum type.");

        // Enum.GetValues returns an array typed as the enum, so the cast to T[] succeeds. Members
        // that share a number each appear in the result.
        T[] aEnumArray = (T[])Enum.GetValues(enumType);

        string[] aStringArray = new string[aEnumArray.Length];
        for (int i = 0; i < aEnumArray.Length; ++i)
            aStringArray[i] = EnumDescriptions<T>.GetDescription(aEnumArray[i]);
        return aStringArray;
    }

    /// <summary>
    /// Returns an enum value based on 'Description' attribute string.
    /// </summary>
    public static T FromDescription(string description)
    {
        Type enumType = typeof(T);
        if (enumType.IsEnum == false)
            throw new InvalidOperationException("The specified type is not an enum type.");

        T[] aEnumArray = (T[])Enum.GetValues(enumType);
        // If no member's description equals the text, default(T) is returned, the value with
        // underlying 0, whether or not a member has that value. The comparison is exact and
        // case-sensitive, and the first matching member in GetValues order wins.
        T matchingEnum = default(T);
        for (int i = 0; i < aEnumArray.Length; ++i)
        {
            if (EnumDescriptions<T>.GetDescription(aEnumArray[i]) == description)
            {
                matchingEnum = aEnumArray[i];
                break;
            }
        }

        return matchingEnum;
    }
}

#endregion

#region 'SpecialFolders' class implementation

/// <summary>
/// This class provides access to certain commonly used standard system folders.
/// </summary>
public static class SpecialFolders
{
    /// <summary>
    /// SetLastError is not set, so a failure is visible only through the false return value.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderPath")]
    private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [System.Runtime.InteropServices.Out]System.Text.StringBuilder lpszPath, int nFolder, bool fCreate);

    /// <summary>
    /// The method retrieves the path of the specified special folder. The function accepts a CSIDL to identify the special folder.
    /// </summary>
    public static string GetSpecialFolderPath(SpecialFolder csidlFolder)
    {
        // Capacity 260 is MAX_PATH, the buffer size SHGetSpecialFolderPath requires for its
        // output.
        System.Text.StringBuilder sPath = new System.Text.StringBuilder(260);
        // fCreate is false, so a missing folder is not created; the call returns false and an
        // exception naming the folder and its number is thrown.
        if (SHGetSpecialFolderPath(IntPtr.Zero, sPath, (int)csidlFolder, false) == false)
        {
            throw new System.Exception(String.Format("Unable to retrieve the {0} ({1}) path ", csidlFolder, (int)csidlFolder));
        }
        return sPath.ToString();
    }

    /// <summary>
    /// An enumeration that contains all possible values that specify non-virtual shell folders that can be used with SHGetSpecialFolderPath.
    /// </summary>
    public enum SpecialFolder : int
    {
        /// <summary>
        /// Each member's number is passed unchanged as the CSIDL argument of
        /// SHGetSpecialFolderPath.
        /// </summary>
        Desktop = 0x0000, // Desktop
        Internet = 0x0001, // Internet Explorer (icon on desktop)
        Programs = 0x0002, // Start Menu\Programs
        Controls = 0x0003, // My Computer\Control Panel
        Printers = 0x0004, // My Computer\Printers
        Personal = 0x0005, // My Documents
        Favorites = 0x0006, // <user name>\Favorites
        Startup = 0x0007, // Start Menu\Programs\Startup
        Recent = 0x0008, // <user name>\Recent
        Sendto = 0x0009, // <user name>\SendTo
        Bitbucket = 0x000a, // <desktop>\Recycle Bin
        Startmenu = 0x000b, // <user name>\Start Menu
        /// <summary>
        /// Shares 0x0005 with Personal, so both names request the same folder and cannot be told
        /// apart once converted back from the number.
        /// </summary>
        MyDocuments = 0x0005, // logical "My Documents" desktop icon
        MyMusic = 0x000d, // "My Music" folder
        MyVideo = 0x000e, // "My Videos" folder
        DesktopDirectory = 0x0010, // <user name>\Desktop
        Drives = 0x0011, // My Computer
        Network = 0x0012, // Network Neighborhood (My Network Places)
        NetHood = 0x0013, // <user name>\nethood
        Fonts = 0x0014, // windows\fonts
        Templates = 0x0015, // All Users\..\Templates
        Common_Startmenu = 0x0016, // All Users\Start Menu
        Common_Programs = 0x0017, // All Users\Start Menu\Programs
        Common_Startup = 0x0018, // All Users\Startup
        Common_Desktopdirectory = 0x0019, // All Users\Desktop
        AppData = 0x001a, // <user name>\Application Data
        PrintHood = 0x001b, // <user name>\PrintHood
        Local_AppData = 0x001c, // <user name>\Local Settings\Application Data (non roaming)
        AltStartup = 0x001d, // non localized startup
        Common_AltStartup = 0x001e, // non localized common startup
        Common_Favorites = 0x001f,
        Internet_Cache = 0x0020,
        Cookies = 0x0021,
        History = 0x0022,
        Common_AppData = 0x0023, // All Users\Application Data
        Windows = 0x0024, // GetWindowsDirectory()
        System = 0x0025, // GetSystemDirectory()
        Program_Files = 0x0026, // C:\Program Files
        MyPictures = 0x0027,
        Profile = 0x0028, // USERPROFILE
        System_x86 = 0x0029, // x86 system directory on RISC
        Program_Files_x86 = 0x002a, // x86 C:\Program Files on RISC
        Program_Files_Common = 0x002b, // C:\Program Files\Common
        Program_Files_Common_x86 = 0x002c, // x86 Program Files\Common on RISC
        Common_Templates = 0x002d, // All Users\Templates
        Common_Documents = 0x002e, // All Users\Documents
        Common_AdminTools = 0x002f, // All Users\Start Menu\Programs\Administrative Tools
        AdminTools = 0x0030, // <user name>\Start Menu\Programs\Administrative Tools
        Connections = 0x0031, // Network and Dial-up Connections
        Common_Music = 0x0035, // All Users\My Music
        Common_Pictures = 0x0036, // All Users\My Pictures
        Common_Video = 0x0037, // All Users\My Video
        Resources = 0x0038, // Resource Directory
        Resources_Localized = 0x0039, // Localized Resource Directory
        Common_Oem_Links = 0x003a, // Links to All Users OEM specific apps
        CdBurn_Area = 0x003b, // USERPROFILE\Local Settings\Application Data\Microsoft\CD Burning
        ComputersNearMe = 0x003d, // Computers Near Me (computered from Workgroup membership)
    }
}

#endregion

#region 'DeviceInstallAction' class implementation

/// <summary>
/// Installs each file of a driver package.
/// </summary>
public sealed class DeviceInstallAction : DriverActionBase
{
    /// <summary>
    /// Keeps its own reference for the display name and the file loop, and also hands the package
    /// to the base class through setPackage.
    /// </summary>
    public DeviceInstallAction(PackageNode package)
    {
        _package = package;
        setPackage(package);
    }

    /// <summary>
    /// The package is inserted through its ToString.
    /// </summary>
    public override string GetDisplayName()
    {
        return string.Format("Installing TL-component {0} who're responsible to enable the support of the driver in the consumer application", _package);
    }

    /// <summary>
    /// Files are processed one at a time, and a failure on one file is logged without stopping the
    /// rest. Each failure overwrites the stored code and message, so after several failures only
    /// the last one is kept. A package with no files finishes with Success. A reboot is never
    /// requested.
    /// </summary>
    public override void Run(out bool rebootRequired)
    {
        // Resets the outcome first so a repeated run does not report an earlier run's error.
        setInstallStatus(InstallStatus.None);
        setErrorCode(DriverInstaller.ErrorCode.Success);

        System.Diagnostics.Trace.WriteLine(String.Format("Starting TL-components {0} installation", _package));
        foreach (ComClassInfo file in _package.GetFiles())
        {
            try
            {
                DriverFileHelper.AddToDriverStore(file.Key());
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("TL-components service {0} install failed.", _package));
                System.Diagnostics.Trace.WriteLine(ex);

                // A DriverInstallException supplies its own error code, and any other exception is
                // reported as UnknownError.
                if (ex is DriverInstallException)
                    setErrorCode(((DriverInstallException)ex).toErrorCode());
                else
                    setErrorCode(DriverInstaller.ErrorCode.UnknownError);

                setErrorMessage(ex.Message);
            }
        }

        rebootRequired = false;
        // Success shows a confirmation message, and any recorded failure downgrades the status to
        // a warning.
        if (getErrorCode() == DriverInstaller.ErrorCode.Success)
            setInstallStatus(InstallStatus.ConfirmOk_DisplayMessage);
        else
            setInstallStatus(InstallStatus.ConfirmOk_DisplayWarning);
    }

    private PackageNode _package;
}
#endregion

#region Custom grid value models

/// <summary>
/// Returns the value of the data source item shown in the current column, for the property shown in the current row.
/// </summary>
public sealed class ColumnValueModel : CellModelBase, SourceGrid.Cells.Models.IValueModel
{
    public ColumnValueModel() { }

    #region IValueModel Members

    public object GetValue(GridCellContext context)
    {
        // The grid is laid out transposed. The cell's row selects the column descriptor whose
        // property is read, and its column selects the data-source item. For example, the cell at
        // row 2, column 3 reads the property of column descriptor 2 from the item that column 3
        // maps to.
        OwnerComponent grid = context.grid as OwnerComponent;
        string propertyName = grid.GetColumns().GetAt(context.position.Row).GetPropertyName();
        int columnIndex = grid.GetRows().IndexToDataSourceIndex(context.position.Column);
        // Grid columns beyond the last data item show null instead of reaching past the end of the
        // data source.
        if (columnIndex >= grid.GetDataSource().Count)
            return null;
        return grid.GetDataSource().GetItemValue(columnIndex, propertyName);
    }

    public void SetValue(GridCellContext context, object value)
    {
        // The model is read-only, and any attempt to write through it throws.
        throw new NotSupportedException();
    }
    #endregion
}

/// <summary>
/// A job that does nothing.
/// </summary>
public sealed class NullCellEditor : Job
{
    public NullCellEditor() { }

    /// <summary>
    /// Intentionally empty, so the job completes without doing any work.
    /// </summary>
    protected override void Run()
    {
    }
}

/// <summary>
/// Returns the row index of the cell, not counting the fixed rows.
/// </summary>
public sealed class RowIndexValueModel : CellModelBase, SourceGrid.Cells.Models.IValueModel
{
    public RowIndexValueModel() { }

    #region IValueModel Members

    public object GetValue(GridCellContext context)
    {
        // Subtracts the fixed header rows. With one fixed row, grid row 1 shows 0 and row 5 shows
        // 4; the header row itself would show -1.
        return context.position.Row - context.grid.GetFixedRows();
    }

    public void SetValue(GridCellContext context, object value)
    {
        // The index is derived from the position, so there is nothing to store and writes are
        // rejected.
        throw new ApplicationException("CustomValueModelGetIndex can only be used for readonly values.");
    }
    #endregion
}
#endregion

#region Custom grid editors

/// <summary>
/// Displays a 'TimePicker' control to edit a time value.
/// </summary>
[System.ComponentModel.ToolboxItem(false)]
public sealed class TimeEditor : ControlEditorBase
{
    /// <summary>
    /// The default form passes the format "Time" and a one-element custom format list to the
    /// ChoiceSource converter.
    /// </summary>
    public TimeEditor() : this("Time", new string[1] { "Time" }) { }
    public TimeEditor(string format, string[] customFormat)
    {
        SetConverter(new ChoiceSource(format, customFormat));
    }

    /// <summary>
    /// Shows only the time part and uses an up/down spinner instead of a drop-down calendar.
    /// </summary>
    protected override System.Windows.Forms.Control CreateControl()
    {
        System.Windows.Forms.DateTimePicker control = new System.Windows.Forms.DateTimePicker();
        control.Format = System.Windows.Forms.DateTimePickerFormat.Time;
        control.ShowUpDown = true;
        return control;
    }

    /// <summary>
    /// The cast succeeds because CreateControl always builds a DateTimePicker.
    /// </summary>
    public System.Windows.Forms.DateTimePicker GetPicker()
    {
        return (System.Windows.Forms.DateTimePicker)Control();
    }
}
#endregion

#region Custom grid events

/// <summary>
/// This event argument is used for column sorting events.
/// </summary>
public sealed class RangeSortEventArgs : EventArgs
{
    private SourceGrid.Range _range;
    private int _iColumn;
    private bool _bAscending;
    private System.Collections.IComparer _comparer;
    /// <summary>
    /// Only carries the sort request: the range, the column index, the direction and the comparer.
    /// It does no sorting itself.
    /// </summary>
    public RangeSortEventArgs(SourceGrid.Range gridRange, int iColumn, bool bAscending, System.Collections.IComparer comparer)
    {
        _range = gridRange;
        _iColumn = iColumn;
        _bAscending = bAscending;
        _comparer = comparer;
    }

    public SourceGrid.Range GetRange()
    {
        return _range;
    }

    public int GetColumnIndex()
    {
        return _iColumn;
    }

    public bool IsAscending()
    {
        return _bAscending;
    }

    public System.Collections.IComparer GetComparer()
    {
        return _comparer;
    }
}

/// <summary>
/// Carries three range regions.
/// </summary>
public sealed class RangeRegionEventArgs : EventArgs
{
    private SourceGrid.RangeRegion _secondRegion;
    private SourceGrid.RangeRegion _thirdRegion;
    private SourceGrid.RangeRegion _firstRegion;

    /// <summary>
    /// Stores the three regions under the matching getters. The assignment order has no effect.
    /// </summary>
    public RangeRegionEventArgs(SourceGrid.RangeRegion firstRegion, SourceGrid.RangeRegion secondRegion, SourceGrid.RangeRegion thirdRegion)
    {
        _secondRegion = secondRegion;
        _firstRegion = firstRegion;
        _thirdRegion = thirdRegion;
    }

    public SourceGrid.RangeRegion GetFirstRegion()
    {
        return _firstRegion;
    }

    public SourceGrid.RangeRegion GetThirdRegion()
    {
        return _thirdRegion;
    }

    public SourceGrid.RangeRegion GetSecondRegion()
    {
        return _secondRegion;
    }
}
#endregion

#region Custom grid controller

/// <summary>
/// Display 'description' value as tooltip information.
/// </summary>
public sealed class ToolTipBehavior : ItemPanelBase
{
    private System.Windows.Forms.ToolTipIcon _ToolTipIcon;
    private bool _bBalloon;
    /// <summary>
    /// Empty colors mean "not set". ShowTooltip then leaves the grid tooltip's own colors
    /// untouched.
    /// </summary>
    private string _sTitle = string.Empty;
    private System.Drawing.Color _BackColor = System.Drawing.Color.Empty;
    private System.Drawing.Color _ForeColor = System.Drawing.Color.Empty;

    /// <summary>
    /// The settings live on the instance, and the static Instance is shared, so setters called on
    /// it affect every cell that uses it.
    /// </summary>
    public ToolTipBehavior() { }

    /// <summary>
    /// Default public access to a prebuilt object
    /// </summary>
    public static readonly ToolTipBehavior Instance = new ToolTipBehavior();

    /// <summary>
    /// Lets the base behavior handle the event before the tooltip is shown.
    /// </summary>
    public override void OnMouseEnter(GridCellContext sender, System.EventArgs e)
    {
        base.OnMouseEnter(sender, e);
        ShowTooltip(sender, e);
    }

    public override void OnMouseLeave(GridCellContext sender, System.EventArgs e)
    {
        base.OnMouseLeave(sender, e);
        HideTooltip(sender, e);
    }

    public string GetTitle()
    {
        return _sTitle;
    }

    public void SetTitle(string value)
    {
        _sTitle = value;
    }

    public System.Windows.Forms.ToolTipIcon GetIcon()
    {
        return _ToolTipIcon;
    }

    public void SetIcon(System.Windows.Forms.ToolTipIcon value)
    {
        _ToolTipIcon = value;
    }

    public bool GetShowBalloon()
    {
        return _bBalloon;
    }

    public void SetShowBalloon(bool value)
    {
        _bBalloon = value;
    }

    public System.Drawing.Color GetBackColor()
    {
        return _BackColor;
    }

    public void SetBackColor(System.Drawing.Color value)
    {
        _BackColor = value;
    }

    public System.Drawing.Color GetForeColor()
    {
        return _ForeColor;
    }

    public void SetForeColor(System.Drawing.Color value)
    {
        _ForeColor = value;
    }

    #region Private
    /// <summary>
    /// Shows the tooltip of the cell. Called by OnMouseEnter.
    /// </summary>
    protected void ShowTooltip(GridCellContext sender, System.EventArgs e)
    {
        // A cell model without an IToolTipText part leaves the grid's tooltip exactly as it was.
        SourceGrid.Cells.Models.IToolTipText toolTipText;
        // A tooltip is only set when the cell's model provides tooltip text and that text is not
        // empty.
        if ((toolTipText = (SourceGrid.Cells.Models.IToolTipText)sender.cell.GetModel().FindModel(typeof(SourceGrid.Cells.Models.IToolTipText))) != null)
        {
            string text = toolTipText.GetToolTipText(sender);
            if (text != null &&
                text.Length > 0)
            {
                // The grid has a single tooltip, so these settings stay in place for later cells
                // until overwritten. Colors are assigned only when set here, so an unset color
                // keeps whatever an earlier cell applied.
                sender.grid.SetToolTipText(text);
                sender.grid.GetToolTip().ToolTipTitle = GetTitle();
                sender.grid.GetToolTip().ToolTipIcon = GetIcon();
                sender.grid.GetToolTip().IsBalloon = GetShowBalloon();
                if (!GetBackColor().IsEmpty)
                    sender.grid.GetToolTip().BackColor = GetBackColor();
                if (!GetForeColor().IsEmpty)
                    sender.grid.GetToolTip().ForeColor = GetForeColor();
            }
        }
    }

    /// <summary>
    /// Hides the tooltip of the cell. Called by OnMouseLeave.
    /// </summary>
    protected void HideTooltip(GridCellContext sender, System.EventArgs e)
    {
        // Clears the text only for cells that could have set it, mirroring ShowTooltip.
        if (sender.cell.GetModel().FindModel(typeof(SourceGrid.Cells.Models.IToolTipText)) != null)
            sender.grid.SetToolTipText(null);
    }
    #endregion
}
#endregion

#region 'ValueListMapper' class implementation

/// <summary>
/// Maps values between a key list, a value list and a display list while a formatter converts values.
/// </summary>
public sealed class ValueListMapper
{
    /// <summary>
    /// The three lists are parallel: index i of the key list corresponds to index i of the value
    /// list and of the display list. Every lookup finds an index in one list and reads the same
    /// index in another.
    /// </summary>
    private System.Collections.IList _keyList;
    private System.Collections.IList _valueList;
    private System.Collections.IList _displayList;
    /// <summary>
    /// Conversions between keys and values run only for this exact type, which defaults to string.
    /// </summary>
    private Type _valueType = typeof(string);
    /// <summary>
    /// When true, a value missing from the lists marks the conversion as Error. When false, the
    /// status is left alone so the formatter's other handling can proceed.
    /// </summary>
    private bool _errorIfNotFound = true;

    public ValueListMapper() { }

    /// <summary>
    /// A null valueType keeps the string default. A null formatter leaves the mapper unsubscribed
    /// until Subscribe is called.
    /// </summary>
    public ValueListMapper(ValueFormatter formatter, System.Collections.IList keyList, System.Collections.IList displayList, System.Collections.IList valueList, Type valueType)
    {
        SetKeyList(keyList);
        SetDisplayList(displayList);
        SetValueList(valueList);
        if (valueType != null)
            SetValueType(valueType);
        if (formatter != null)
            Subscribe(formatter);
    }

    /// <summary>
    /// Each call adds the three handlers again, so subscribing twice makes them run twice per
    /// conversion.
    /// </summary>
    public void Subscribe(ValueFormatter formatter)
    {
        formatter.ConvertingValueToDisplay += new EventCallback(OnConvertingValueToDisplay);
        formatter.ConvertingObjectToValue += new EventCallback(OnConvertingObjectToValue);
        formatter.ConvertingValueToObject += new EventCallback(OnConvertingValueToObject);
    }

    /// <summary>
    /// Removal works with new delegate objects because delegate equality compares target and
    /// method.
    /// </summary>
    public void Unsubscribe(ValueFormatter formatter)
    {
        formatter.ConvertingValueToDisplay -= new EventCallback(OnConvertingValueToDisplay);
        formatter.ConvertingObjectToValue -= new EventCallback(OnConvertingObjectToValue);
        formatter.ConvertingValueToObject -= new EventCallback(OnConvertingValueToObject);
    }

    public System.Collections.IList GetKeyList()
    {
        return _keyList;
    }

    public void SetKeyList(System.Collections.IList value)
    {
        _keyList = value;
    }

    public System.Collections.IList GetValueList()
    {
        return _valueList;
    }

    public void SetValueList(System.Collections.IList value)
    {
        _valueList = value;
    }

    public Type GetValueType()
    {
        return _valueType;
    }

    public void SetValueType(Type value)
    {
        _valueType = value;
    }

    public System.Collections.IList GetDisplayList()
    {
        return _displayList;
    }

    public void SetDisplayList(System.Collections.IList value)
    {
        _displayList = value;
    }

    public bool GetErrorIfNotFound()
    {
        return _errorIfNotFound;
    }

    public void SetErrorIfNotFound(bool value)
    {
        _errorIfNotFound = value;
    }

    /// <summary>
    /// Acts only when a display list is set, and then requires a key list. The value is looked up
    /// among the keys and replaced by the display entry at the same index. For example, with keys
    /// [1, 2] and display ["One", "Two"], the value 2 is found at index 1 and becomes "Two" with
    /// status Completed.
    /// </summary>
    private void OnConvertingValueToDisplay(object sender, ConvertEventArgs e)
    {
        if (_displayList != null)
        {
            if (_keyList == null)
                throw new ApplicationException(StringTable.GetString(289380353));

            int index = _keyList.IndexOf(e.GetValue());
            if (index >= 0)
            {
                e.SetValue(_displayList[index]);
                e.SetStatus(ConvertStatus.Completed);
                return;
            }
            if (_errorIfNotFound)
                e.SetStatus(ConvertStatus.Error);
        }
    }

    /// <summary>
    /// Acts only when the incoming object's runtime type is exactly the value type; a derived type
    /// is not accepted. The object is searched first among the keys and then among the values, and
    /// either way the key at that index is returned. For example, with keys ["A", "B"] and values
    /// ["Alpha", "Beta"], both "B" and "Beta" yield "B".
    /// </summary>
    private void OnConvertingObjectToValue(object sender, ConvertEventArgs e)
    {
        if (_valueList != null && e.GetValue() != null && e.GetValue().GetType() == GetValueType())
        {
            if (_keyList == null)
                throw new ApplicationException(StringTable.GetString(289380353));

            int index = _keyList.IndexOf(e.GetValue());
            if (index >= 0)
            {
                e.SetValue(_keyList[index]);
                e.SetStatus(ConvertStatus.Completed);
                return;
            }
            index = _valueList.IndexOf(e.GetValue());
            if (index >= 0)
            {
                e.SetValue(_keyList[index]);
                e.SetStatus(ConvertStatus.Completed);
                return;
            }
            if (_errorIfNotFound)
                e.SetStatus(ConvertStatus.Error);
        }
    }

    /// <summary>
    /// Acts only when the requested destination type equals the value type. The key's index selects
    /// the value. For example, with keys [1, 2] and values ["x", "y"], key 2 becomes "y".
    /// </summary>
    private void OnConvertingValueToObject(object sender, ConvertEventArgs e)
    {
        if (_valueList != null && e.GetDestinationType() == GetValueType())
        {
            if (_keyList == null)
                throw new ApplicationException(StringTable.GetString(289380353));

            int index = _keyList.IndexOf(e.GetValue());
            if (index >= 0)
            {
                e.SetValue(_valueList[index]);
                e.SetStatus(ConvertStatus.Completed);
                return;
            }
            if (_errorIfNotFound)
                e.SetStatus(ConvertStatus.Error);
        }
    }
}
#endregion

#region 'ImageByteConverter' class implementation

/// <summary>
/// Converts values with the help of a TypeConverter.
/// </summary>
public class ImageByteConverter : TypeEditorBase
{
    /// <summary>
    /// Null means no parsing or conversion is attempted; values that need one are left as they are
    /// or rejected.
    /// </summary>
    private System.ComponentModel.TypeConverter _converter;

    /// <summary>
    /// Starts without a converter.
    /// </summary>
    public ImageByteConverter()
    {
        _converter = null;
    }

    public ImageByteConverter(Type valueType) : base(valueType)
    {
    }

    public ImageByteConverter(Type valueType, System.ComponentModel.TypeConverter converter) : base(valueType)
    {
        SetConverter(converter);
    }

    /// <summary>
    /// For string value types only the allow flag matters. With a converter, it must also convert
    /// both from and to string. Without a converter, the allow flag alone decides.
    /// </summary>
    public override bool CanConvertFromString()
    {
        if (typeof(string).IsAssignableFrom(GetValueType()))
            return GetAllowStringConversion();
        if (_converter != null)
            return GetAllowStringConversion() && _converter.CanConvertFrom(typeof(string)) && _converter.CanConvertTo(typeof(string));
        return GetAllowStringConversion();
    }

    /// <summary>
    /// Earlier handlers run first in the base call: an Error status throws, and a Completed status
    /// or a null value ends the method. Strings are handled in order. A null-string marker becomes
    /// null, text already assignable to the destination is kept, text is parsed with the converter
    /// and the current culture when allowed, and otherwise an exception is thrown. For example,
    /// with an Int32Converter the text "42" becomes the integer 42.
    /// </summary>
    protected override void ConvertFromValue(ConvertEventArgs e)
    {
        base.ConvertFromValue(e);
        if (e.GetStatus() == ConvertStatus.Error)
            throw new ApplicationException(StringTable.GetString(289380782));
        if (e.GetStatus() == ConvertStatus.Completed)
            return;
        if (e.GetValue() == null)
            return;

        if (e.GetValue() is string)
        {
            string text = (string)e.GetValue();
            if (IsNullString(text))
            {
                e.SetValue(null);
                return;
            }
            if (e.GetDestinationType().IsAssignableFrom(e.GetValue().GetType()))
                return;
            // Without a converter the text cannot be parsed, and the refusal below is thrown.
            if (CanConvertFromString() && _converter != null)
            {
                e.SetValue(_converter.ConvertFromString(DesignContext.Empty, GetCultureInfo(), text));
                return;
            }
            throw new ApplicationException(StringTable.GetString(289380807));
        }

        // A non-string value that already fits the destination is kept. Without a converter, it is
        // left unchanged.
        if (e.GetDestinationType().IsAssignableFrom(e.GetValue().GetType()))
            return;
        if (_converter != null)
        {
            // StringConverter converts only from strings, so other objects are turned into text
            // through ConverterHelper instead.
            if (_converter is System.ComponentModel.StringConverter)
            {
                e.SetValue(ConverterHelper.ConvertTo<string>(e.GetValue()));
                return;
            }
            e.SetValue(_converter.ConvertFrom(DesignContext.Empty, GetCultureInfo(), e.GetValue()));
        }
    }

    /// <summary>
    /// Follows the same order as ConvertFromValue: statuses set by the base call, then null, then
    /// values that already fit. A string destination is refused when string conversion is not
    /// allowed. Without a converter, the value is returned unchanged.
    /// </summary>
    protected override void ConvertToValue(ConvertEventArgs e)
    {
        base.ConvertToValue(e);
        if (e.GetStatus() == ConvertStatus.Error)
            throw new ApplicationException(StringTable.GetString(289380782));
        if (e.GetStatus() == ConvertStatus.Completed)
            return;
        if (e.GetValue() == null)
            return;
        if (e.GetDestinationType().IsAssignableFrom(e.GetValue().GetType()))
            return;
        if (e.GetDestinationType() == typeof(string) && !CanConvertFromString())
            throw new ApplicationException(StringTable.GetString(289380807));
        if (_converter != null)
            e.SetValue(_converter.ConvertTo(DesignContext.Empty, GetCultureInfo(), e.GetValue(), e.GetDestinationType()));
    }

    public System.ComponentModel.TypeConverter GetConverter()
    {
        return _converter;
    }

    /// <summary>
    /// Does nothing if the same converter is set again. Otherwise it rebuilds the standard values
    /// and raises Changed, so listeners react only to real replacements.
    /// </summary>
    public void SetConverter(System.ComponentModel.TypeConverter value)
    {
        if (_converter != value)
        {
            _converter = value;
            UpdateStandardValues();
            OnChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Starts from no standard values and non-exclusive. With a converter, its standard values are
    /// taken, and its exclusivity is applied only when at least one standard value exists. For
    /// example, a BooleanConverter supplies true and false as an exclusive list.
    /// </summary>
    private void UpdateStandardValues()
    {
        SetStandardValues(null);
        SetStandardValuesExclusive(false);
        if (_converter != null)
        {
            SetStandardValues(_converter.GetStandardValues());
            if (GetStandardValues() != null && GetStandardValues().Count > 0)
            {
                SetStandardValuesExclusive(_converter.GetStandardValuesExclusive());
                return;
            }
            SetStandardValuesExclusive(false);
        }
    }

    /// <summary>
    /// Whenever this runs, the converter becomes the default TypeDescriptor converter for the value
    /// type, replacing any converter set earlier. Without a value type, it becomes null.
    /// </summary>
    protected override void RefreshConverter()
    {
        base.RefreshConverter();
        if (GetValueType() != null)
        {
            SetConverter(System.ComponentModel.TypeDescriptor.GetConverter(GetValueType()));
            return;
        }
        SetConverter(null);
    }
}
#endregion

#region 'ParameterInfo' class implementation

/// <summary>
/// Describes a table by its name, its fields and its key fields, and builds statements from it.
/// </summary>
public sealed class ParameterInfo
{
    private string _name;
    private ItemCollection _fields;
    private System.Collections.ObjectModel.ReadOnlyCollection<string> _keyFields;

    /// <summary>
    /// Requires a non-empty name, at least one field and at least one key field, and every key
    /// field must name one of the fields. Otherwise ArgumentOutOfRangeException is thrown, as when
    /// the key field "Id" is not among the fields. The key list is copied before being wrapped as
    /// read-only, so later changes to the caller's list are not seen.
    /// </summary>
    public ParameterInfo(string name, System.Collections.Generic.ICollection<FieldDescriptor> fields, System.Collections.Generic.IList<string> keyFields)
    {
        if (string.IsNullOrEmpty(name))
            throw new ArgumentNullException(StringTable.GetString(289380506));
        if (fields == null || fields.Count == 0)
            throw new ArgumentNullException(StringTable.GetString(289390931));
        if (keyFields == null || keyFields.Count == 0)
            throw new ArgumentNullException(StringTable.GetString(289357488));

        _name = name;
        _fields = new ItemCollection(fields);
        _keyFields = new System.Collections.Generic.List<string>(keyFields).AsReadOnly();
        foreach (string keyField in _keyFields)
        {
            if (!_fields.Contains(keyField))
                throw new ArgumentOutOfRangeException(StringTable.GetString(289357488));
        }
    }

    /// <summary>
    /// Loads the fields through a view opened with the name as its parameter, and disposes the view
    /// once the collection is built. Key fields come from LoadKeyFields. Unlike the public
    /// constructor, this one does not check that the key fields are among the fields.
    /// </summary>
    internal ParameterInfo(NativeSession session, string name)
    {
        if (session == null)
            throw new ArgumentNullException(StringTable.GetString(289357474));
        if (string.IsNullOrEmpty(name))
            throw new ArgumentNullException(StringTable.GetString(289380506));

        _name = name;
        using (ConfigurationSet view = session.OpenView(StringTable.GetString(289357483), new object[] { name }))
        {
            _fields = new ItemCollection(view);
        }
        _keyFields = new System.Collections.ObjectModel.ReadOnlyCollection<string>(LoadKeyFields(session, name));
    }

    public string GetName()
    {
        return _name;
    }

    public ItemCollection GetFields()
    {
        return _fields;
    }

    public System.Collections.Generic.IList<string> GetKeyFields()
    {
        return _keyFields;
    }

    /// <summary>
    /// Writes a fixed prefix and the name, then each field's Describe text, then another fixed
    /// string, then each key field through a format string, and finally ')'. The counter places the
    /// separator only between items; for fields F1 and F2 the result is F1, separator, F2 with no
    /// trailing separator.
    /// </summary>
    public string BuildSignature()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.GetString(289357517));
        builder.Append(_name);
        builder.Append(StringTable.GetString(289357562));
        int count = 0;
        foreach (FieldDescriptor field in GetFields())
        {
            if (count > 0)
                builder.Append(StringTable.GetString(289381312));
            builder.Append(field.Describe());
            count++;
        }
        builder.Append(StringTable.GetString(289357548));
        count = 0;
        foreach (string keyField in GetKeyFields())
        {
            if (count > 0)
                builder.Append(StringTable.GetString(289381312));
            builder.AppendFormat(StringTable.GetString(289354009), keyField);
            count++;
        }
        builder.Append(')');
        return builder.ToString();
    }

    /// <summary>
    /// Lists the formatted field names, then emits one '?' per field by counting the same counter
    /// back down to zero. With three fields this produces "?", separator, "?", separator, "?", so
    /// the marker count always equals the field count.
    /// </summary>
    public string BuildParameterMarkers()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.GetString(289353997));
        builder.Append(_name);
        builder.Append(StringTable.GetString(289357562));
        int count = 0;
        foreach (FieldDescriptor field in GetFields())
        {
            if (count > 0)
                builder.Append(StringTable.GetString(289381312));
            builder.AppendFormat(StringTable.GetString(289354009), field.GetName());
            count++;
        }
        builder.Append(StringTable.GetString(289354041));
        while (count > 0)
        {
            count--;
            builder.Append('?');
            if (count > 0)
                builder.Append(StringTable.GetString(289381312));
        }
        builder.Append(')');
        return builder.ToString();
    }

    /// <summary>
    /// Joins the formatted field names, with the separator only between them, and then formats the
    /// table name into the closing part.
    /// </summary>
    public string BuildCallText()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.GetString(289354026));
        int count = 0;
        foreach (FieldDescriptor field in GetFields())
        {
            if (count > 0)
                builder.Append(StringTable.GetString(289381312));
            builder.AppendFormat(StringTable.GetString(289354009), field.GetName());
            count++;
        }
        builder.AppendFormat(StringTable.GetString(289354072), GetName());
        return builder.ToString();
    }

    public override string ToString()
    {
        return _name;
    }

    /// <summary>
    /// Four specific names return fixed key lists without a native call. Any other name asks the
    /// session's native handle for its primary keys, and a nonzero error code is thrown as the
    /// exception built by ComExceptionFactory.
    /// </summary>
    private static System.Collections.Generic.IList<string> LoadKeyFields(NativeSession session, string name)
    {
        if (name == StringTable.GetString(289354058))
            return new string[] { StringTable.GetString(289382817) };
        if (name == StringTable.GetString(289354104))
            return new string[] { StringTable.GetString(289354095), StringTable.GetString(289354131) };
        if (name == StringTable.GetString(289357205))
            return new string[] { StringTable.GetString(289382817) };
        if (name == StringTable.GetString(289392391))
            return new string[] { StringTable.GetString(289382817) };

        int recordHandle;
        uint error = NativeMethods.GetPrimaryKeys((int)session.GetHandle(), name, out recordHandle);
        if (error != 0u)
            throw ComExceptionFactory.GetError(error);

        // Record fields are numbered from 1, so slot i reads field i + 1. For example, a record
        // with count 2 yields the strings at fields 1 and 2. The record is disposed once they are
        // read.
        using (PropertyStore record = new PropertyStore((IntPtr)recordHandle, true, (ConfigurationSet)null))
        {
            string[] keyFields = new string[record.GetCount()];
            for (int i = 0; i < keyFields.Length; i++)
                keyFields[i] = record.GetString(i + 1);
            return keyFields;
        }
    }
}
#endregion

#region 'NativeCallWrapper' class implementation

/// <summary>
/// Splits a flag value into its parts and passes them to a native invoker.
/// </summary>
internal sealed class NativeCallWrapper
{
    internal NativeCallWrapper(NativeInvoker invoker)
    {
        _invoker = invoker;
    }

    public NativeInvoker GetInvoker()
    {
        return _invoker;
    }

    /// <summary>
    /// Splits the flag word into four groups that keep their bit positions, so the cast enum values
    /// must use the same positions: category is bits 24 to 30, kind bits 0 to 3, option bits 4 to
    /// 7, and flag bits 8 to 11. Bits 12 to 23 and the sign bit are dropped. For example,
    /// 0x01000231 gives category 0x01000000, kind 0x1, option 0x30 and flag 0x200.
    /// </summary>
    public int InvokeWithFlags(IntPtr handle, int nFlags, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string text)
    {
        try
        {
            int iCategory = nFlags & 0x7F000000;
            int iKind = nFlags & 0x0000000F;
            int iOption = nFlags & 0x000000F0;
            int iFlag = nFlags & 0x00000F00;
            return (int)_invoker.Invoke((CallCategory)iCategory, text, (CallKind)iKind, (CallOption)iOption, (CallFlag)iFlag);
        }
        catch
        {
            // Any exception from the invoker is swallowed and reported as -1, so a caller cannot
            // tell it apart from an invoker result of -1.
            return -1;
        }
    }

    private NativeInvoker _invoker;
}
#endregion
