/*
 * Adapts an IIfBlockNode as an IfBlock Step that holds its child nodes as a StepList. It has no
 * parameters of its own and always reports valid parameters.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class IfBlock : Step
    {
        public IfBlock(ScriptContext context, IIfBlockNode adaptee)
            : base(context, adaptee)
        {
            Elements = new StepList(context, ((ISyntaxNode)adaptee).Children);
        }


        #region IBaseStep interface
        public override StepType StepType
        {
            get { return StepType.IfBlock; }
        }

        /// <summary>
        /// Has no expression of its own, so it always returns Success.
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
