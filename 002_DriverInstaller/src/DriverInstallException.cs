using System;

/// <summary>
/// Failure of a command or operation that carries the error code the command line reports for it.
/// </summary>
[Serializable]
public sealed class DriverInstallException : Exception
{
    private DriverInstaller.ErrorCode errorCode;

    /// <summary>
    /// The message is the name of the error code.
    /// </summary>
    public DriverInstallException(DriverInstaller.ErrorCode errorCode) : base(errorCode.ToString())
    {
        this.errorCode = errorCode;
    }

    public DriverInstallException(string message, DriverInstaller.ErrorCode errorCode) : base(message)
    {
        this.errorCode = errorCode;
    }

    /// <summary>
    /// Gets the error code of the failure.
    /// </summary>
    public DriverInstaller.ErrorCode toErrorCode()
    {
        return errorCode;
    }
}
