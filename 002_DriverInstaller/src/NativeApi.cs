using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// P/Invoke declarations of the other native functions the project calls: the feature functions
/// of the camera C API (used by HandleWatcher), structured storage (ole32) and the patch
/// enumeration of the Windows Installer (msi.dll). The Windows Installer functions return a
/// Windows error code (0 = success, 234 = buffer too small, 259 = no more items), the storage
/// functions an HRESULT, the camera functions the camera API's status (0 = success).
/// </summary>
internal static class NativeApi
{
    /// <summary>
    /// The camera C API library, named after the prefix of its exports.
    /// </summary>
    private const string CameraLibrary = "vmb";

    /// <summary>
    /// Access mode flags of a structured storage (STGM_*).
    /// </summary>
    [Flags]
    internal enum StorageMode : uint
    {
        ReadWrite = 0x00000002,
        ShareExclusive = 0x00000010,
        ShareDenyWrite = 0x00000020,
        Create = 0x00001000
    }

    /// <summary>
    /// Opens a structured storage file (StgOpenStorage).
    /// </summary>
    [DllImport("ole32.dll", EntryPoint = "StgOpenStorage", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern int OpenStorage(string pwcsName, IntPtr pstgPriority, uint grfMode, IntPtr snbExclude, int reserved, out ComObjectHandle ppstgOpen);

    /// <summary>
    /// Creates a structured storage file (StgCreateDocfile).
    /// </summary>
    [DllImport("ole32.dll", EntryPoint = "StgCreateDocfile", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern int CreateStorage(string pwcsName, uint grfMode, int reserved, out ComObjectHandle ppstgOpen);

    /// <summary>
    /// Returns the patch at position index of those matching the filters (MsiEnumPatchesEx):
    /// productCode and userSid filter by product and user (null = all), context and stateFilter
    /// by installation context and patch state. Fills in the patch code, its target product,
    /// the context it is installed in and the user SID (whose buffer size goes in and out
    /// through userSidLength).
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiEnumPatchesExW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern uint EnumerateEntries(string productCode, string userSid, EntryKind context, uint stateFilter, uint index,
        StringBuilder patchCode, StringBuilder targetProductCode, out EntryKind targetContext, StringBuilder targetUserSid, ref uint targetUserSidLength);

    /// <summary>
    /// Reads a property of a patch applied to a product in a context (MsiGetPatchInfoEx); the
    /// user SID is null for the machine context.
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiGetPatchInfoExW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern uint GetEntryProperty(string patchCode, string productCode, string userSid, EntryKind context, string property,
        StringBuilder value, ref uint valueLength);

    /// <summary>
    /// Reads a property of a patch by its code alone (MsiGetPatchInfo).
    /// </summary>
    [DllImport("msi.dll", EntryPoint = "MsiGetPatchInfoW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    internal static extern uint GetEntryPropertyByCode(string patchCode, string property, StringBuilder value, ref uint valueLength);

    /// <summary>
    /// Looks a camera feature up by name with the given access; returns its handle and the
    /// feature object that change notifications are listened on.
    /// </summary>
    [DllImport(CameraLibrary, CharSet = CharSet.Ansi)]
    internal static extern uint vmb_feature_handle_by_name(string name, int access, out int handle, out IntPtr feature);

    /// <summary>
    /// Registers a feature object for the feature handle with the given access.
    /// </summary>
    [DllImport(CameraLibrary)]
    internal static extern uint vmb_feature_object_register(int handle, int access, out IntPtr feature);

    /// <summary>
    /// Waits until the feature is invalidated (changed), or the timeout in milliseconds (-1 =
    /// none) ends; returns 0 when it was invalidated.
    /// </summary>
    [DllImport(CameraLibrary)]
    internal static extern int vmb_feature_invalidation_listen(IntPtr feature, int timeout);

    /// <summary>
    /// Enables (1) or disables (0) the feature invalidation notifications.
    /// </summary>
    [DllImport(CameraLibrary)]
    internal static extern uint vmb_feature_invalidation_listener(int enable);
}

/// <summary>
/// A structured storage (the COM interface IStorage). The methods before Commit are declared
/// to keep the interface's method order.
/// </summary>
[ComImport]
[Guid("0000000B-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface ComObjectHandle
{
    System.Runtime.InteropServices.ComTypes.IStream CreateStream([MarshalAs(UnmanagedType.LPWStr)] string name, uint mode, int reserved1, int reserved2);

    System.Runtime.InteropServices.ComTypes.IStream OpenStream([MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr reserved1, uint mode, int reserved2);

    ComObjectHandle CreateStorage([MarshalAs(UnmanagedType.LPWStr)] string name, uint mode, int reserved1, int reserved2);

    /// <summary>
    /// Opens the sub-storage of the given name.
    /// </summary>
    ComObjectHandle OpenStorage([MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr priority, uint mode, IntPtr exclude, int reserved);

    /// <summary>
    /// Copies the whole content of this storage into dest.
    /// </summary>
    void CopyTo(int ciidExclude, IntPtr rgiidExclude, IntPtr snbExclude, ComObjectHandle dest);

    void MoveElementTo([MarshalAs(UnmanagedType.LPWStr)] string name, ComObjectHandle dest, [MarshalAs(UnmanagedType.LPWStr)] string newName, uint flags);

    /// <summary>
    /// Writes the changes made to this storage through to its file.
    /// </summary>
    void Commit(int flags);
}

/// <summary>
/// Installation context of a patch entry (MSIINSTALLCONTEXT_*). Default covers all contexts.
/// WinApis is the machine context, whose entries carry no user SID.
/// </summary>
public enum EntryKind
{
    OriginalStrings = 1,
    TeamStrings = 2,
    WinApis = 4,
    Default = 7
}

/// <summary>
/// State of a patch entry, also used as the state filter of the enumeration (MSIPATCHSTATE_*):
/// applied, superseded, obsoleted; GetAllEntries matches every state.
/// </summary>
[Flags]
public enum EntryFlags
{
    Translated = 1,
    Detected = 2,
    BuildEntry = 4,
    GetAllEntries = 15
}

/// <summary>
/// Access requested for a camera feature.
/// </summary>
[Flags]
public enum AccessFlags
{
    None = 0,
    Read = 1,
    Write = 2,
    ReadWrite = Read | Write
}
