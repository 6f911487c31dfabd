using System;

/// <summary>
/// Grid error that holds the exception that caused it.
/// </summary>
public sealed class GridException : GridErrorBase
{
    /// <summary>
    /// Stored as passed, null included, and can be replaced later through SetInnerError.
    /// </summary>
    private Exception innerError;

    public GridException(ErrorMessage message, Exception innerError)
        : base(message)
    {
        this.innerError = innerError;
    }

    public Exception GetInnerError()
    {
        return innerError;
    }

    public void SetInnerError(Exception value)
    {
        innerError = value;
    }
}
