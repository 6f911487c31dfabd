/*
 * Defines a sealed exception that always passes the fixed code 1615 to its ComExceptionFactory
 * base, and its shorter constructors all chain to the two-argument one.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public sealed class CodedFailureException : ComExceptionFactory
{
	public CodedFailureException(string message, Exception innerException) : base(1615, message, innerException)
	{
	}

	public CodedFailureException(string message) : this(message, null)
	{
	}

	public CodedFailureException() : this(null, null)
	{
	}

	private CodedFailureException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
