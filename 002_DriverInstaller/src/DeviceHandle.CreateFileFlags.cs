public sealed partial class DeviceHandle
{
    /// <summary>
    /// Desired access of CreateFile (dwDesiredAccess).
    /// </summary>
    [System.Flags]
    public enum FileAccessRights : uint
    {
        None = 0,
        GenericAll = 0x10000000,
        GenericExecute = 0x20000000,
        GenericWrite = 0x40000000,
        GenericRead = 0x80000000
    }

    /// <summary>
    /// Share mode of CreateFile (dwShareMode).
    /// </summary>
    [System.Flags]
    public enum FileShareMode : uint
    {
        None = 0,
        Read = 0x1,
        Write = 0x2,
        Delete = 0x4
    }

    /// <summary>
    /// Creation disposition of CreateFile (dwCreationDisposition); devices are opened with OpenExisting.
    /// </summary>
    public enum CreationDisposition : uint
    {
        CreateNew = 1,
        CreateAlways = 2,
        OpenExisting = 3,
        OpenAlways = 4,
        TruncateExisting = 5
    }

    /// <summary>
    /// Flags and attributes of CreateFile (dwFlagsAndAttributes).
    /// </summary>
    [System.Flags]
    public enum FileFlags : uint
    {
        None = 0,
        Normal = 0x80,
        Overlapped = 0x40000000,
        NoBuffering = 0x20000000,
        WriteThrough = 0x80000000
    }
}
