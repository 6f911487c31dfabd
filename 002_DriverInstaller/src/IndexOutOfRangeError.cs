/*
 * Exception for a bad index, whose message puts the index between two strings fetched from
 * StringTable.
 */
using System.Runtime.Serialization;

[System.Serializable]
public sealed class IndexOutOfRangeError : BaseException {
    public IndexOutOfRangeError(int index) : base(StringTable.GetString(289378980) + index.ToString() + StringTable.GetString(289378985)) {
    }
    /// <summary>
    /// Rebuilds the exception from serialized data through the base constructor.
    /// </summary>
    protected IndexOutOfRangeError(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
}
