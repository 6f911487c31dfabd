using System;
using System.Runtime.Serialization;

/// <summary>
/// Exception for a failed native call (a Windows Installer, Win32 or camera C API error code),
/// and the factory that turns such an error code into an exception. The error code, where one is
/// given, is kept in HResult.
/// </summary>
[Serializable]
public class ComExceptionFactory : Exception
{
    public ComExceptionFactory()
    {
    }

    public ComExceptionFactory(string message) : base(message)
    {
    }

    public ComExceptionFactory(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Without a message, the system's text for the error code is used.
    /// </summary>
    public ComExceptionFactory(int errorCode, string message, Exception innerException)
        : base(message ?? new System.ComponentModel.Win32Exception(errorCode).Message, innerException)
    {
        HResult = errorCode;
    }

    protected ComExceptionFactory(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Returns the exception for an error code: out of memory (8) as OutOfMemoryException, a
    /// cancelled install (1602) as CodedFailureException2, a bad query (1615) as
    /// CodedFailureException, any other code as a ComExceptionFactory carrying that code.
    /// </summary>
    public static Exception GetError(uint errorCode)
    {
        switch (errorCode)
        {
            case 8:
                return new OutOfMemoryException();
            case 1602:
                return new CodedFailureException2();
            case 1615:
                return new CodedFailureException();
            default:
                return new ComExceptionFactory(unchecked((int) errorCode), null, null);
        }
    }
}
