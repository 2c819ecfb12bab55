using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
	/// <summary>
	/// Is thrown by IInstrumentMethodScript.SetExpression if the expression violates the grammar of method script expressions.
	/// </summary>
	public class ExpressionValidationException : SdkException
	{
        /// <summary>
        /// Constructor of ExpressionValidationException initializing Message with null
        /// </summary>
        public ExpressionValidationException()
		{
		}

        /// <summary>
        /// Constructor of ExpressionValidationException
        /// </summary>
        /// <param name="message">Indication of the reason that the construct has been called</param>
		public ExpressionValidationException(string message)
			: base(message)
		{
		}

        /// <summary>
        /// Constructor of ExpressionValidationException
        /// </summary>
        /// <param name="message">Indication of the reason that the construct has been called</param>
        /// <param name="innerException">Information of an additional problem</param>
        public ExpressionValidationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
