/*
 * Turns an ExpressionException, or its absence, into an IValidationResult. A null exception means
 * valid, so passing a node's ValueError straight in gives Success when there is no error.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using CmExpressionException = Dionex.Chromeleon.Common.Symbols.Expressions.ExpressionException;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal struct ExpressionValidationResult : IValidationResult
    {
        /// <summary>
        /// The default struct value has a null Adaptee, so IsValid is true and ErrorMessage is
        /// empty.
        /// </summary>
        public static readonly ExpressionValidationResult Success = new ExpressionValidationResult();
        public ExpressionValidationResult(CmExpressionException adaptee) : this()
        {
            Adaptee = adaptee;
        }

        private CmExpressionException Adaptee { get; set; }


        public bool IsValid
        {
            get
            {
                return Adaptee == null;
            }
        }

        public string ErrorMessage
        {
            get
            {
                if (Adaptee == null)
                {
                    return string.Empty;
                }
                return Adaptee.Message;
            }
        }

        /// <summary>
        /// Returns the exception message when invalid, and otherwise the literal "Valid".
        /// </summary>
        public override string ToString()
        {
            if (!IsValid)
            {
                return ErrorMessage;
            }
            return "Valid";
        }
    }
}
