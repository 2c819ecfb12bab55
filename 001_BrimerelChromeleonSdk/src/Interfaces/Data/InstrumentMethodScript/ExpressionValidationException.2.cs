using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
	/// <summary>
	/// The exception that is thrown when an expression validation fails.
	/// </summary>
	public class ExpressionValidationException : SdkException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExpressionValidationException"/> class.
		/// </summary>
		public ExpressionValidationException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExpressionValidationException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public ExpressionValidationException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExpressionValidationException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
		public ExpressionValidationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
