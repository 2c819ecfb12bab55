/*
 * Wraps the context's instrument method as a script: the method's children become the stage list,
 * and the method's type is converted into the SDK script type. The root symbol is read live from
 * the context's symbol table. When the context reports that client symbols changed, the script
 * raises PropertyChanged for "RootSymbol".
 */
using System.ComponentModel;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class Script : ScriptElement, IScript
    {
        public Script(ScriptContext context)
            : base(context, context.CmMethod)
        {
            // The stage list wraps the method's child nodes through the same context.
            Elements = new StageList(context, Adaptee.Children);

            HookUpInternalEvents();
        }

        #region IScript Members

        /// <summary>
        /// One shared, immutable args instance is reused for every root-symbol notification.
        /// </summary>
        static PropertyChangedEventArgs s_RootSymbolChangedEventArgs = new PropertyChangedEventArgs("RootSymbol");

        public IStageList Stages
        {
            get
            {
                // The "as" cast yields null if Elements is not an IStageList.
                return Elements as IStageList;
            }
        }

        public ISymbol RootSymbol
        {
            get
            {
                return base.Context.Symbols.RootSymbol;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IScriptElementFactory ElementFactory
        {
            get
            {
                return base.Context.ElementFactory;
            }
        }

        public ScriptType ScriptType
        {
            get
            {            
                return ScriptHelpers.SdkScriptType(TypedAdaptee.Type);
            }
        }

        #endregion

        private IMethod TypedAdaptee
        {
            get
            {
                return Adaptee as IMethod;
            }
        }

        private void HookUpInternalEvents()
        {
            // The subscription runs with no synchronization context current; finally restores the
            // caller's context even if subscribing throws.
            var prevContext = System.Threading.SynchronizationContext.Current;
            try
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(null);  // clear the synchronization context of our thread
                Context.ClientSymbolsChanged += new System.EventHandler(CmMethod_SymbolTableChanged);
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(prevContext);   // restore context
            }
        }

        private void CmMethod_SymbolTableChanged(object sender, System.EventArgs e)
        {
            // Nothing is raised when there are no subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, s_RootSymbolChangedEventArgs);
            }
        }
    }
}
