/*
 * Adapts a command step node from the instrument method script, exposing its symbol, its
 * parameters and the validation state of its parameter expression.
 */
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
	internal class CommandStep : Step
	{
		public CommandStep(ScriptContext context, ICommandStepNode adaptee)
			:base(context, adaptee)
		{
		}

		public override StepType StepType
		{
			get { return StepType.CommandStep; }
		}

		public override ISymbol Symbol
		{
			get { return Context.Symbols.GetSymbolAdapter(this.CommandStepAdaptee.Symbol); }
		}

        public override IStepParameterList Parameters
        {
            get
            {
                // The list is built on first access and cached, so later reads return the same
                // object wrapping the node's StepParameters.
                if (this.m_StepParameters == null)
                {
                    this.m_StepParameters = new CommandStepParameterList(this.Context, this.CommandStepAdaptee.StepParameters);
                }

                return this.m_StepParameters;
            }
        }

        public override IValidationResult ParameterValidationState
        {
            // A new result is built on each read from the current error of the parameter list
            // expression.
            get { return new ExpressionValidationResult(CommandStepAdaptee.ParameterListExpression.ValueError); }
        }

		private ICommandStepNode CommandStepAdaptee
		{
            get { return this.Adaptee as ICommandStepNode; }
		}

        private IStepParameterList m_StepParameters;
	}
}
