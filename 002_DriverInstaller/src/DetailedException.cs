/*
 * Wraps an exception raised while processing a path in a serializable exception whose message
 * combines that path with the inner exception's message.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public sealed class DetailedException : BaseException {
    /// <summary>
    /// The inner exception must not be null, because its Message is read while the text passed to
    /// the base constructor is built.
    /// </summary>
    public DetailedException(string path, Exception innerException): base("Error from VimbaXDriverInstaller while processing path:" + path + "; and error:" + innerException.Message, innerException) { }

    /// <summary>
    /// Deserialization constructor that passes the stored state to the base class.
    /// </summary>
    protected DetailedException(SerializationInfo info, StreamingContext context): base(info, context) { }
}
