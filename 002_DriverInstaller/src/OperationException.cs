/*
 * Exception raised when reading an XML file fails, keeping the original error and naming the file
 * in its message.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public sealed class OperationException : BaseException
{
	/// <summary>
	/// innerException must not be null, because its Message is read while building the text.
	/// </summary>
	public OperationException(string fileName, Exception innerException) : base("Error while reading XML file: " + fileName + ". Message: " + innerException.Message, innerException)
	{
	}

	protected OperationException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
