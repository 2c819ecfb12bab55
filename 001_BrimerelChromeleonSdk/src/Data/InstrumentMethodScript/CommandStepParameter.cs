/*
 * Adapts one parameter of a command step from the instrument method model to the SDK
 * IStepParameter view. The parameter definition is looked up through the context's symbol table on
 * every read. The expression wrapper is built on first use and then reused.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using ICmCommandStep = Dionex.Chromeleon.InstrumentMethod.Interfaces.ICommandStepNode;
using ICmCommandStepParameter = Dionex.Chromeleon.InstrumentMethod.Interfaces.ICommandStepParameter;
using ICmExpression = Dionex.Chromeleon.InstrumentMethod.Interfaces.IExpression;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class CommandStepParameter : ScriptAdapterItem<ICmCommandStepParameter>, IStepParameter
    {
        /// <summary>
        /// Cached wrapper. It stays null until Expression is first read and is then kept for the
        /// life of this adapter.
        /// </summary>
        Expression m_Expression;
        #region CMStepParameter
        public CommandStepParameter(ScriptContext context, ICmCommandStepParameter adaptee)
            : base(context, adaptee)
        {          
        }

        public IParameter Parameter
        {
            get
            {
                // Resolved afresh on each access, so no parameter adapter is stored on this
                // object.
                return Context.Symbols.GetSymbolAdapter<IParameter>(Adaptee.Symbol);
            }
        }

        public IExpression Expression
        {
            get
            {
                // Lazy creation, so every later read returns the same Expression instance.
                if (m_Expression == null)
                {
                    m_Expression = new Expression(Context, Adaptee.Expression);
                }
                return m_Expression;
            }
        }
        #endregion
    }
}
