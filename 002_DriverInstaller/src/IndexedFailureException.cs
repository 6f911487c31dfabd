using System;
using System.Runtime.Serialization;

[Serializable]
public sealed class IndexedFailureException : BaseException
{
	/// <summary>
	/// Builds the message in this order: a StringTable entry, the name, a second StringTable entry,
	/// then the index as text.
	/// </summary>
	public IndexedFailureException(string name, int index) : base(string.Concat(StringTable.GetString(289379338), name, StringTable.GetString(289379422), index.ToString()))
	{
	}

	private IndexedFailureException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
