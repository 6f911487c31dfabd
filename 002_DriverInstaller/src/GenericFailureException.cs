/*
 * Defines a sealed BaseException whose parameterless constructor takes its message from
 * StringTable, while the other constructors pass the caller's message and inner exception straight
 * through.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public sealed class GenericFailureException : BaseException
{
	public GenericFailureException() : base(StringTable.GetString(289382112))
	{
	}

	public GenericFailureException(string message) : base(message)
	{
	}

	public GenericFailureException(string message, Exception innerException) : base(message, innerException)
	{
	}

	private GenericFailureException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
