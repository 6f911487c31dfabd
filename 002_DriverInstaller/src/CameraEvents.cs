/*
 * Defines two serializable exceptions: one builds its message around an out-of-range integer, the
 * other passes the fixed code 1602 plus an optional message and inner exception to its base.
 */
using System;

[Serializable]
public sealed class ValueOutOfRangeException : BaseException
{
    /// <summary>
    /// The message is two looked-up strings with the rejected value between them.
    /// </summary>
    public ValueOutOfRangeException(int value)
        : base(StringTable.GetString(289379647) + value + StringTable.GetString(289379667))
    { }

    #region Serialization

    protected ValueOutOfRangeException(System.Runtime.Serialization.SerializationInfo info,
                 System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    { }

    #endregion
}

[Serializable]
public sealed class CodedFailureException2 : ComExceptionFactory
{
    public CodedFailureException2(string message, System.Exception innerException)
        : base(1602, message, innerException)
    { }

    /// <summary>
    /// Both shorter constructors chain here, passing null for whatever they omit.
    /// </summary>
    public CodedFailureException2(string message) : this(message, null) { }
    public CodedFailureException2() : this(null, null) { }

    #region Serialization

    protected CodedFailureException2(System.Runtime.Serialization.SerializationInfo info,
                 System.Runtime.Serialization.StreamingContext context)
        : base(info, context)
    { }

    #endregion
}
