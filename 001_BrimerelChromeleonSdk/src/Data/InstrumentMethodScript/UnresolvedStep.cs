/*
 * Step adapter for unresolved step nodes. It reports the UnresolvedStep type, offers no parameters
 * through the shared empty list, and always reports validation success. Unlike the trigger and
 * while steps, it builds no child StepList.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using ICmUnresolvedStepNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.IUnresolvedStepNode;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class UnresolvedStep : Step
    {
        public UnresolvedStep(ScriptContext context, ICmUnresolvedStepNode adaptee)
            : base(context, adaptee)
        {
        }

        #region IStep implementation

        public override StepType StepType
        {
            get { return StepType.UnresolvedStep; }
        }
        public override IStepParameterList Parameters
        {
            get
            {
                // The static empty list is shared by reference rather than a new list per call.
                return Step.EmptyParameterList;
            }
        }


        public override IValidationResult ParameterValidationState
        {
            get
            {
                // No expression is checked, so validation always succeeds.
                return ExpressionValidationResult.Success;
            }
        }
        #endregion
    }
}
