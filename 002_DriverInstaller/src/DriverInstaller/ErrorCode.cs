namespace DriverInstaller
{
    /// <summary>
    /// Result of a command; CommandDispatcher returns the value as the process exit code, so Success is 0.
    /// </summary>
    public enum ErrorCode
    {
        Success = 0,
        UnknownError = 1,
        UnknownCommand = 2,
        ProductNeeded = 3,
        ExactlyOneProductNeeded = 4,
        ProductNotFound = 5,
        DeviceNeeded = 6,
        ProductNotInstalledOnDevice = 7,
        RebootRequired = 8,
        NetworkConfigInterfaceLocked = 9,
        MaxNetworkFilterDriversReached = 10
    }
}
