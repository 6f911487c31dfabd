using System;
using System.Runtime.Serialization;

/// <summary>
/// Base of the program's own exceptions: a message, an optional inner exception, and serialization support.
/// </summary>
[Serializable]
public class BaseException : Exception
{
    public BaseException(string message) : base(message)
    {
    }

    public BaseException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Needed so serialization can rebuild this exception when deserializing.
    /// </summary>
    protected BaseException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
