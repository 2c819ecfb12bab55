/*
 * Step adapter for while nodes. Nested steps are held in a StepList built from the node's
 * children. The only parameter is the loop condition, presented as a single-expression list under
 * the name "Condition". Validation reads that condition's value error.
 */
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using ICmWhileNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.IWhileNode;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class WhileStep : Step
    {
        /// <summary>
        /// Created on first read of Parameters and then reused.
        /// </summary>
        IStepParameterList m_ParameterList;
        public WhileStep(ScriptContext context, ICmWhileNode adaptee)
            : base(context, adaptee)
        {
            Elements = new StepList(context, adaptee.Children);
        }

        #region IStep implementation

        public override StepType StepType
        {
            get { return StepType.While; }
        }

        public override IValidationResult ParameterValidationState
        {
            // A new result on every read, taken from the condition expression's current
            // ValueError.
            get { return new ExpressionValidationResult(TypedAdaptee.ConditionExpression.ValueError); }
        }

        public override IStepParameterList Parameters
        {
            get
            {
                if (m_ParameterList == null)
                {
                    // "Condition" is the name under which the loop condition appears in this
                    // parameter list.
                    m_ParameterList = new SingleExpressionParameterList(Context, "Condition", TypedAdaptee.ConditionExpression);
                }
                return m_ParameterList;
            }
        }

        private ICmWhileNode TypedAdaptee
        {
            get
            {
                // Cast of the base adaptee, which the constructor set from an ICmWhileNode.
                return Adaptee as ICmWhileNode;
            }
        }
        #endregion
    }
}
