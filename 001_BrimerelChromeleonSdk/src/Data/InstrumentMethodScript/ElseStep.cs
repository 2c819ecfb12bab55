/*
 * Adapts an IElseNode as an Else Step. Its children become a StepList, it has no parameters, and
 * it always reports valid parameters.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class ElseStep : Step
    {
        public ElseStep(ScriptContext context, IElseNode adaptee)
            : base(context, adaptee)
        {
            Elements = new StepList(context, ((ISyntaxNode)adaptee).Children);
        }


        #region IBaseStep interface
        public override StepType StepType
        {
            get { return StepType.Else; }
        }

        /// <summary>
        /// There is no condition to check, so the shared Success value is returned.
        /// </summary>
        public override IValidationResult ParameterValidationState
        {
            get { return ExpressionValidationResult.Success; }
        }

        public override IStepParameterList Parameters
        {
            get { return EmptyParameterList; }
        }
        #endregion
    }
}
