/*
 * Represents a comment node as a parameterless step: it reports the Comment type, uses the shared
 * empty parameter list and always validates as successful.
 */
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class CommentStep : Step
    {
        public CommentStep(ScriptContext context, ICommentNode adaptee)
            :base(context, adaptee)
        {
        }

        public override StepType StepType
        {
            get { return StepType.Comment; }
        }

        public override IValidationResult ParameterValidationState
        {
            get { return ExpressionValidationResult.Success; }
        }

        public override IStepParameterList Parameters
        {
            get { return EmptyParameterList; }
        }
    }
}
