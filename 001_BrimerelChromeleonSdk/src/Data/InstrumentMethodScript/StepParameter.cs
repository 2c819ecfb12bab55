/*
 * Adapts a single value expression to IStepParameter, pairing it with a parameter definition that
 * the caller supplies rather than one looked up through symbols. The base AdapterItem takes only
 * the adaptee, so the script context is kept in a property of its own. The expression wrapper is
 * created on first access and then reused.
 */
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Utilities;
using ICmSingleExpressionStep = Dionex.Chromeleon.InstrumentMethod.Interfaces.ISingleExpressionStepNode;
using ICmTimeStep = Dionex.Chromeleon.InstrumentMethod.Interfaces.ITimeStepNode;
using ICmValueExpression = Dionex.Chromeleon.InstrumentMethod.Interfaces.IValueExpression;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using ICmExpression = Dionex.Chromeleon.InstrumentMethod.Interfaces.IExpression;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    /// <summary>
    /// An object that assigns values to a step's parameter.
    /// </summary>
    internal class StepParameter : AdapterItem<ICmValueExpression>, IStepParameter
    {
        Expression m_Expression;
        IParameter m_Parameter;
        /// <summary>
        /// The parameter is stored exactly as given and is not checked for null.
        /// </summary>
        public StepParameter(ScriptContext context, IParameter parameter, ICmValueExpression adaptee)
            : base(adaptee)
        {
            m_Parameter = parameter;
            Context = context;
        }

        /// <summary>
        /// Kept here because the base class holds no context, and Expression needs one.
        /// </summary>
        ScriptContext Context { get; set; }

        #region IStepParameter memebers

        public IParameter Parameter
        {
            get { return m_Parameter; }

        }

        public IExpression Expression
        {
            get
            {
                // Lazy creation, so every later read returns the same wrapper.
                if (m_Expression == null)
                {
                    m_Expression = new Expression(Context, Adaptee);
                }
                return m_Expression;
            }
        }
        #endregion
    }
}
