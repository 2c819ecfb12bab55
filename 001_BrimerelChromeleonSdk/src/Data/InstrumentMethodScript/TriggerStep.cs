/*
 * Step adapter for trigger nodes. It reports the Trigger type and exposes its parameters as a
 * CommandStepParameterList over the node's StepParameters. Nested steps are held in a StepList
 * built from the node's children. Parameter validation reads the value error of the StepParameters
 * expression.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Utilities;
using ICmSingleExpressionStep = Dionex.Chromeleon.InstrumentMethod.Interfaces.ISingleExpressionStepNode;
using ICmTimeStep = Dionex.Chromeleon.InstrumentMethod.Interfaces.ITimeStepNode;
using ICmTriggerNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.ITriggerNode;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class TriggerStep : Step
    {
        /// <summary>
        /// Created on first read of Parameters and then reused.
        /// </summary>
        IStepParameterList m_ParameterList;
        public TriggerStep(ScriptContext context, ICmTriggerNode adaptee)
            : base(context, adaptee)
        {
            Elements = new StepList(context, adaptee.Children);
        }

        #region IStep implementation

        public override StepType StepType
        {
            get
            {
                return StepType.Trigger;
            }
        }

        

        public override IValidationResult ParameterValidationState
        {
            // A new result object is built on every read, so it reflects the expression's current
            // ValueError.
            get { return new ExpressionValidationResult(TypedAdaptee.StepParameters.Expression.ValueError); }
        }
        

        public override IStepParameterList Parameters
        {
            get
            {
                if (m_ParameterList == null)
                {
                    // Wraps the node's StepParameters once; later reads return the same list.
                    m_ParameterList = new CommandStepParameterList(Context, TypedAdaptee.StepParameters);
                }
                return m_ParameterList;
            }
        }

        private ICmTriggerNode TypedAdaptee
        {
            get
            {
                // Cast of the base adaptee, which the constructor set from an ICmTriggerNode.
                return Adaptee as ICmTriggerNode;
            }
        }
        #endregion
    }
}
