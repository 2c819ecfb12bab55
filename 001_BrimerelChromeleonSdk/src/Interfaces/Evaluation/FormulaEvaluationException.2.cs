using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Evaluation
{
    /// <summary>
    /// Exception class representing error conditions lated to evaluating formulas.
    /// </summary>
    public class FormulaEvaluationException : SdkException
    {
        /// <summary>
        /// Initializes a new object of type FormulaEvaluationException.
        /// </summary>
        public FormulaEvaluationException()
        {
        }

        /// <summary>
        /// Initializes a new object of type FormulaEvaluationException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public FormulaEvaluationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type FormulaEvaluationException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public FormulaEvaluationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
