using System;
using log4net;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;
using CmReportFormula = Dionex.Common.ReportFormula;

namespace Brimerel.Chromeleon.Sdk.Evaluation
{
    /// <summary>
    /// A class representing a formula evaluation result.
    /// </summary>
    /// <remarks>
    /// Method overview:
    /// 1.	BooleanValue.
    /// 2.	ErrorValue.
    /// 3.	IsBoolean.
    /// 4.	IsError.
    /// 5.	IsNumeric.
    /// 6.	IsString.
    /// 7.	IsTime.
    /// 8.	NumericValue.
    /// 9.	StringValue.
    /// 10.	TimeValue.
    /// 11.	Value.
    /// </remarks>
    /// <seealso cref="IReportValue" />
    internal class ReportValue : AdapterItem<CmReportFormula.ReportValue>, IReportValue
    {
        /// <summary>
        /// The logger for this class.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(ReportValue));

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportValue"/> class.
        /// </summary>
        /// <param name="adaptee">The CM adaptee to use.</param>
        public ReportValue(CmReportFormula.ReportValue adaptee) :
            base(adaptee)
        {
        }

        /// <summary>
        /// Performs the action out and log any exception.
        /// </summary>
        /// <param name="invoker">The invoker delegate for the action.</param>
        private static void PerformAction(Action invoker)
        {
            try
            {
                // Only back-end formula evaluation errors are translated. Any other exception
                // passes through unchanged.
                invoker();
            }
            catch (CmReportFormula.FormulaEvaluationException cmException)
            {
                // The error is logged before rethrowing, so each failed read appears in the log
                // even if the caller handles the exception.
                s_Logger.Error(cmException.Message);
                // The back-end exception is kept as the inner exception so its details are not
                // lost.
                throw new Sdk.Interfaces.Evaluation.FormulaEvaluationException(cmException.Message, cmException);
            }
        }

        /// <summary>
        /// Returns the text representation of the evaluation result.
        /// </summary>
        /// <returns>The text representation of the evaluation result.</returns>
        public override string ToString()
        {
            return Adaptee.ToString();
        }

        #region Public


            /// <summary>
        /// Gets the boolean value.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The boolean value.</value>
        /// <exception cref="Sdk.Interfaces.Evaluation.FormulaEvaluationException">This value object doesn't represent a boolean value.</exception>
        public bool BooleanValue 
        { 
            get
            {
                var result = false;
                // The default value set above is never returned on failure, because the translated
                // exception propagates out of this getter.
                PerformAction(() => result = Adaptee.BooleanValue);
                return result;
            }
        }

        /// <summary>
        /// Gets the error value.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The error value.</value>
        public Exception ErrorValue 
        { 
            get
            {
                Exception result = null;
                // Reading ErrorValue also goes through the translation, in case the back end
                // throws when the result is not an error.
                PerformAction(() => result = Adaptee.ErrorValue);
                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is boolean.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>
        ///   <see langword="true"/> if this instance is boolean; otherwise, <see langword="false"/>.
        /// </value>
        public bool IsBoolean
        {
            get
            {
                // The Is* checks and Value are read directly and are not wrapped, so they raise no
                // translated exception.
                return Adaptee.IsBoolean;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is error.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>
        ///   <see langword="true" /> if this instance is error; otherwise, <see langword="false" />.
        /// </value>
        public bool IsError 
        { 
            get
            {
                return Adaptee.IsError;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is numeric.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>
        ///   <see langword="true" /> if this instance is numeric; otherwise, <see langword="false" />.
        /// </value>
        public bool IsNumeric 
        { 
            get
            {
                return Adaptee.IsNumeric;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is string.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>
        ///   <see langword="true" /> if this instance is string; otherwise, <see langword="false" />.
        /// </value>
        public bool IsString
        {
            get
            {
                return Adaptee.IsString;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is time.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>
        ///   <see langword="true" /> if this instance is time; otherwise, <see langword="false" />.
        /// </value>
        public bool IsTime
        {
            get
            {
                return Adaptee.IsTime;
            }
        }

        /// <summary>
        /// Gets the numeric value.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The numeric value.</value>
        /// <exception cref="Sdk.Interfaces.Evaluation.FormulaEvaluationException">This value object doesn't represent a numeric value.</exception>
        public double NumericValue 
        { 
            get
            {
                var result = 0.0;
                // Reading NumericValue from a result that is not numeric surfaces as the toolkit's
                // FormulaEvaluationException.
                PerformAction(() => result = Adaptee.NumericValue);
                return result;
            }
        }

        /// <summary>
        /// Gets the string value.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The string value.</value>
        /// <exception cref="Sdk.Interfaces.Evaluation.FormulaEvaluationException">This value object doesn't represent a string value.</exception>
        public string StringValue
        {
            get
            {
                string result = null;
                PerformAction(() => result = Adaptee.StringValue);
                return result;
            }
        }

        /// <summary>
        /// Gets the time value.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The time value.</value>
        /// <exception cref="Sdk.Interfaces.Evaluation.FormulaEvaluationException">This value object doesn't represent a time value.</exception>
        public DateTime TimeValue 
        { 
            get
            {
                var result = new DateTime();
                // The DateTime default serves only as a placeholder for the lambda. A failed read
                // throws instead of returning it.
                PerformAction(() => result = Adaptee.TimeValue);
                return result;
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The value.</value>
        public object Value 
        { 
            get
            {
                return Adaptee.Value;
            }
        }

        #endregion Public
    }
}
