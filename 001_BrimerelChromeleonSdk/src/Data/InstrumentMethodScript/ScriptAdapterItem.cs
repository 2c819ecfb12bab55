/*
 * Base for script adapters that pairs a wrapped node with its ScriptContext and routes script and
 * expression edits through that context.
 */
using System;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
	internal class ScriptAdapterItem<T> : AdapterItem<T>
	{
		protected ScriptAdapterItem(ScriptContext context, T adaptee)
		{
			this.Context = context;
			this.Adaptee = adaptee;
		}

		internal ScriptContext Context { get; private set; }

		public void PerformScriptAction(Action action)
		{
            this.Context.PerformScriptAction(action);
		}

        public void PerformExpressionAction(Action action)
        {
            this.Context.PerformExpressionAction(action);
        }

	    public override string ToString()
	    {
	        // Falls back to the default type name only when no adaptee is set.
	        if (this.Adaptee != null)
	        {
	            return Adaptee.ToString();
	        }
	        return base.ToString();
	    }
	}
}
