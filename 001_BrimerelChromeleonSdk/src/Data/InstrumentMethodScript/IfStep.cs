/*
 * Adapts an IIfNode as an If Step. Its children are wrapped in a StepList, its condition is
 * exposed as the single parameter "Condition", and ParameterValidationState is computed from that
 * condition's ValueError.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class IfStep : Step
    {
        /// <summary>
        /// Created on first access to Parameters and cached, so repeated reads return the same
        /// list.
        /// </summary>
        private IStepParameterList m_ParameterList;
 
        public IfStep(ScriptContext context, IIfNode adaptee)
            : base(context, adaptee)
        {
            Elements = new StepList(context, ((ISyntaxNode)adaptee).Children);
        }


        #region IBaseStep interface
        public override StepType StepType
        {
            get { return StepType.If; }
        }

        /// <summary>
        /// Recomputed on each read, so it follows later edits to the condition.
        /// </summary>
        public override IValidationResult ParameterValidationState
        {
            get
            {
                return new ExpressionValidationResult(TypedAdaptee.ConditionExpression.ValueError);
            } 
        }

        public override IStepParameterList Parameters
        {
            get
            {
                if (m_ParameterList == null)
                {
                    m_ParameterList = new SingleExpressionParameterList(Context, "Condition", TypedAdaptee.ConditionExpression);
                }
                return m_ParameterList;
            }
        }
        #endregion

        #region private helpers
        private IIfNode TypedAdaptee
        {
            get { return Adaptee as IIfNode; }
        }
        #endregion
    }
}
