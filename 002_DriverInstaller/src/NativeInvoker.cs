using System.Windows.Forms;

/// <summary>
/// Handles a message of the Windows Installer's external user interface (INSTALLUI_HANDLER),
/// with the message type split into its parts, and returns the answer: a DialogResult has the
/// same values as the IDOK, IDCANCEL, ... answers the installer expects (None = 0 = not handled).
/// </summary>
public delegate DialogResult NativeInvoker(CallCategory category, string text, CallKind kind, CallOption option, CallFlag flag);

/// <summary>
/// Kind of an installer message (INSTALLMESSAGE_*, bits 24 to 30 of the message type).
/// </summary>
public enum CallCategory
{
    FatalExit = 0x00000000,
    Error = 0x01000000,
    Warning = 0x02000000,
    User = 0x03000000,
    Info = 0x04000000,
    FilesInUse = 0x05000000,
    ResolveSource = 0x06000000,
    OutOfDiskSpace = 0x07000000,
    ActionStart = 0x08000000,
    ActionData = 0x09000000,
    Progress = 0x0A000000,
    CommonData = 0x0B000000,
    Initialize = 0x0C000000,
    Terminate = 0x0D000000,
    ShowDialog = 0x0E000000,
    RMFilesInUse = 0x19000000,
    InstallStart = 0x1A000000,
    InstallEnd = 0x1B000000
}

/// <summary>
/// Buttons of an installer message (MB_OK ..., bits 0 to 3); the same values as MessageBoxButtons.
/// </summary>
public enum CallKind
{
    OK = 0,
    OKCancel = 1,
    AbortRetryIgnore = 2,
    YesNoCancel = 3,
    YesNo = 4,
    RetryCancel = 5
}

/// <summary>
/// Icon of an installer message (MB_ICON*, bits 4 to 7); the same values as MessageBoxIcon.
/// </summary>
public enum CallOption
{
    None = 0,
    Error = 0x10,
    Question = 0x20,
    Warning = 0x30,
    Information = 0x40
}

/// <summary>
/// Default button of an installer message (MB_DEFBUTTON*, bits 8 to 11); the same values as
/// MessageBoxDefaultButton.
/// </summary>
public enum CallFlag
{
    Button1 = 0,
    Button2 = 0x100,
    Button3 = 0x200
}
