/// <summary>
/// Extra access bits that RegistryHandles.OpenSubKey adds to the access mask of RegOpenKeyEx: which
/// registry view of a 64-bit system to open.
/// </summary>
[System.Flags]
public enum RegistryOptions
{
    None = 0,
    /// <summary>
    /// KEY_WOW64_64KEY: the 64-bit view.
    /// </summary>
    Registry64 = 0x100,
    /// <summary>
    /// KEY_WOW64_32KEY: the 32-bit view.
    /// </summary>
    Registry32 = 0x200
}
