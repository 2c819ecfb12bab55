/*
 * Adapts an IPropertyStepNode as a PropertyStep. It exposes the node's symbol through the
 * context's symbol adapters and its value expression as the single parameter "Value". Unlike the
 * conditional steps, its constructor does not assign Elements.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class PropertyStep : Step
    {
        private IStepParameterList m_StepParameters;

        public PropertyStep(ScriptContext context, IPropertyStepNode adaptee)
            : base(context, adaptee)
        {
        }


        #region IBaseStep interface

        public override StepType StepType
        {
            get { return StepType.PropertyStep; }
        }

        /// <summary>
        /// Resolved through Context.Symbols on every read instead of being stored.
        /// </summary>
        public override ISymbol Symbol
        {
            get { return Context.Symbols.GetSymbolAdapter(PropertyStepAdaptee.Symbol); }
        }

        public override IStepParameterList Parameters
        {
            get
            {
                if (m_StepParameters == null)
                {
                    // Built lazily over ValueExpression and cached in m_StepParameters.
                    m_StepParameters = new SingleExpressionParameterList(Context, "Value", PropertyStepAdaptee.ValueExpression);
                }
                return m_StepParameters;
            }
        }

        /// <summary>
        /// Valid exactly when ValueExpression has no ValueError.
        /// </summary>
        public override IValidationResult ParameterValidationState
        {
            get
            {
                return new ExpressionValidationResult(PropertyStepAdaptee.ValueExpression.ValueError);
            }
        }
        #endregion

        #region private helpers
        private IPropertyStepNode PropertyStepAdaptee
        {
            get { return Adaptee as IPropertyStepNode; }
        }
        #endregion
    }
}
