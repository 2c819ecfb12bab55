using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Evaluation
{
	/// <summary>
	/// Represents an error that occurred during evaluation of a formula or free-standing expression.
	/// </summary>
	public class FormulaEvaluationException : SdkException
	{
		/// <summary>
		/// Derives directly from SdkException, so handlers for data or instrument exceptions do not
		/// catch it.
		/// </summary>
		public FormulaEvaluationException()
		{
		}

		public FormulaEvaluationException(string message)
			: base(message)
		{
		}

		public FormulaEvaluationException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
