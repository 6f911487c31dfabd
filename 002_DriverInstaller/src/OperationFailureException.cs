/*
 * A sealed exception that passes a failure reason, and optionally the exception that caused it, to
 * its base.
 */
using System;

public sealed class OperationFailureException : AutoScrollNotSupportedException
{
    public OperationFailureException(string reason) : base(reason)
    {
    }

    public OperationFailureException(string reason, Exception innerException) : base(reason, innerException)
    {
    }
}
