namespace DriverInstaller
{
    /// <summary>
    /// Command given as the first word of the command line; CommandDispatcher runs one handler for each.
    /// </summary>
    public enum Command
    {
        /// <summary>
        /// A word that names no command; it is rejected like Uninstall.
        /// </summary>
        Unknown = 0,
        Info,
        Install,
        IsInstalled,
        Add,
        Remove,
        Exists,
        /// <summary>
        /// Internal command, rejected as unknown.
        /// </summary>
        Uninstall
    }
}
