using System;

/// <summary>
/// The message of a grid error.
/// </summary>
public class ErrorMessage
{
    private string text;

    public ErrorMessage(string text)
    {
        this.text = text;
    }

    public string GetText()
    {
        return text;
    }
}

/// <summary>
/// Base of the errors of the grid; the exception message is the text of the error message.
/// </summary>
[Serializable]
public class GridErrorBase : Exception
{
    public GridErrorBase(ErrorMessage message)
        : base(message == null ? null : message.GetText())
    {
    }
}

/// <summary>
/// An exception thrown while a cell was edited, handed to the grid's error handling.
/// </summary>
public class EditExceptionEventArgs : EventArgs
{
    private Exception exception;

    public EditExceptionEventArgs(Exception exception)
    {
        this.exception = exception;
    }

    public Exception GetException()
    {
        return exception;
    }
}

/// <summary>
/// The edited value could not be put into the editor; the inner exception says why.
/// </summary>
[Serializable]
public class EditValueException : Exception
{
    public EditValueException(Exception innerException)
        : base(innerException == null ? null : innerException.Message, innerException)
    {
    }
}

/// <summary>
/// A range was looked for in a RangeList that does not hold it.
/// </summary>
[Serializable]
public class RangeNotFoundException : Exception
{
    public RangeNotFoundException()
    {
    }
}
