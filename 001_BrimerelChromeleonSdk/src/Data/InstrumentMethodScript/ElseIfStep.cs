/*
 * Adapts an IElseIfNode as a Step of type ElseIf. Its child nodes are wrapped as a StepList in
 * Elements, and its condition expression is exposed as the single parameter "Condition".
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class ElseIfStep : Step
    {
        /// <summary>
        /// Created on the first read of Parameters and reused afterwards.
        /// </summary>
        private IStepParameterList m_ParameterList;

        public ElseIfStep(ScriptContext context, IElseIfNode adaptee)
            : base(context, adaptee)
        {
            Elements = new StepList(context, ((ISyntaxNode)adaptee).Children);
        }


        #region IBaseStep interface
        public override StepType StepType
        {
            get { return StepType.ElseIf; }
        }

        /// <summary>
        /// Built fresh on each read from the condition's ValueError. A null error gives a valid
        /// result.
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
                    // The parameter name is matched case-insensitively by
                    // SingleExpressionParameterList.
                    m_ParameterList = new SingleExpressionParameterList(Context, "Condition", TypedAdaptee.ConditionExpression);
                }
                return m_ParameterList;
            }
        }
        #endregion

        #region private helpers
        private IElseIfNode TypedAdaptee
        {
            get { return Adaptee as IElseIfNode; }
        }
        #endregion
    }
}
