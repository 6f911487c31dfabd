/*
 * Wraps any exception in a serializable AutoScrollNotSupportedException, copying its message and
 * keeping it as the inner exception.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public sealed class WrappedException2 : AutoScrollNotSupportedException
{
    /// <summary>
    /// Passing null throws NullReferenceException, because ex.Message is read before the base
    /// constructor runs.
    /// </summary>
    public WrappedException2(Exception ex)
        : base(ex.Message, ex)
    { }

    protected WrappedException2(SerializationInfo info, StreamingContext context)
        : base(info, context)
    { }
}
