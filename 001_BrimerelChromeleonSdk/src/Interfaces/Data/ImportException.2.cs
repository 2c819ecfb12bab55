using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
	/// <summary>
	/// The exception that is thrown when an import failed.
	/// </summary>
	public class ImportException : SdkException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImportException"/>.
		/// </summary>
		public ImportException()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ImportException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public ImportException(string message)
			: base(message)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ImportException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="inner">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
		public ImportException(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}
