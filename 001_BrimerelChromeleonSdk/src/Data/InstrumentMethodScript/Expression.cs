/*
 * Wraps an IValueExpression from the underlying method interfaces behind the SDK's IExpression.
 * Expression text is parsed with Set or TrySet and rendered with
 * ToString(ExpressionFormatOptions). In both directions the SDK option flags are translated into
 * the adaptee's own option enums first. Constant values can be read and written as a double or a
 * string. Errors are reported in different ways: TrySet returns a validation result, Set goes
 * through PerformExpressionAction, and the constant setters rethrow ArgumentException as
 * ScriptException.
 */
using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using CmExpressionParseOptions = Dionex.Chromeleon.Common.Symbols.Expressions.ExpressionParseOptions;
using CmExpressionFormatOptions = Dionex.Chromeleon.Common.Symbols.Expressions.ExpressionFormatOptions;
using ExpressionException = Dionex.Chromeleon.Common.Symbols.Expressions.ExpressionException;
using Dionex.Chromeleon.Common.DataTypes;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using IExpression = Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript.IExpression;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class Expression : ScriptAdapterItem<IValueExpression>, IExpression
    {
        public Expression(ScriptContext context, IValueExpression adaptee)
            : base(context, adaptee)
        {
        }


        #region IExpression Members
        /// <summary>
        /// Built on each read from the adaptee's current ValueError, so it reflects the most recent
        /// parse or assignment.
        /// </summary>
        public IValidationResult ValidationState
        {
            get { return new ExpressionValidationResult(Adaptee.ValueError); }
        }
        /// <summary>
        /// Only ExpressionException is caught and turned into an invalid result that carries its
        /// message. Any other exception type still propagates to the caller.
        /// </summary>
        public IValidationResult TrySet(string expression, ExpressionParseOptions parseOptions)
        {
            var cmOptions = GetCmParseOption(parseOptions);

            try
            {
                Adaptee.Parse(expression, cmOptions);
            }
            catch (ExpressionException ex)
            {
                return new ExpressionValidationResult(ex);
            }
            return ExpressionValidationResult.Success;
        }

        public void Set(string expression, ExpressionParseOptions parseOptions)
        {
            var cmOptions = GetCmParseOption(parseOptions);
            PerformExpressionAction(() => Adaptee.Parse(expression, cmOptions));
        }

        public string ToString(ExpressionFormatOptions formatOptions)
        {
            var cmOptions = GetCmFormatOption(formatOptions);
            return Adaptee.Format(cmOptions);
        }

        /// <summary>
        /// The getter returns the adaptee's constant double, which may be null.
        /// </summary>
        public double? ValueAsDouble
        {
            get
            {
                return Adaptee.ValueAsConstantDouble;
            }
            set
            {
                // An ArgumentException from the adaptee is rethrown as a ScriptException with the
                // same message, and the original exception is kept as the inner exception.
                try
                {
                    PerformExpressionAction(() => Adaptee.ValueAsConstantDouble = value);
                }
                catch (ArgumentException e)
                {
                    throw new ScriptException(e.Message, e);
                }
            }
        }

        public string ValueAsString
        {
            get
            {
                return Adaptee.ValueAsConstantString;
            }
            set
            {
                try
                {
                    PerformExpressionAction(() => Adaptee.ValueAsConstantString = value );
                }
                catch( ArgumentException e)
                {
                    throw new ScriptException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// True when the result type implements ITypeNumeric. ValueIsString checks ITypeString the
        /// same way.
        /// </summary>
        public bool ValueIsDouble
        {
            get { return (Adaptee.ResultType is ITypeNumeric); }
        }

        public bool ValueIsString
        {
            get { return (Adaptee.ResultType is ITypeString); }
        }

        #endregion

        #region private helpers
        /// <summary>
        /// Only the Localized flag is carried over, and any other SDK flag is dropped. For example,
        /// Localized maps to the adaptee's Localized, and no flags maps to 0.
        /// </summary>
        private static CmExpressionParseOptions GetCmParseOption(ExpressionParseOptions sdkOptions)
        {
            CmExpressionParseOptions cmOptions = 0;
            if ((sdkOptions & ExpressionParseOptions.Localized) == ExpressionParseOptions.Localized)
            {
                cmOptions |= CmExpressionParseOptions.Localized;
            }
            return cmOptions;
        }
        /// <summary>
        /// Mirrors GetCmParseOption for formatting: Localized is copied across and everything else
        /// gives 0.
        /// </summary>
        private static CmExpressionFormatOptions GetCmFormatOption(ExpressionFormatOptions sdkOptions)
        {
            CmExpressionFormatOptions cmOptions = 0;
            if ((sdkOptions & ExpressionFormatOptions.Localized) == ExpressionFormatOptions.Localized)
            {
                cmOptions |= CmExpressionFormatOptions.Localized;
            }
            return cmOptions;
        }
        #endregion
    }
}
