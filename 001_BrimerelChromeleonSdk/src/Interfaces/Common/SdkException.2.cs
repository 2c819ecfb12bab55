using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Common
{
	/// <summary>
	/// The exception that is thrown when an SDK function encounters an error.
	/// </summary>
	public class SdkException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SdkException"/> class.
		/// </summary>
		public SdkException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SdkException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public SdkException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SdkException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="inner">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
		public SdkException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
