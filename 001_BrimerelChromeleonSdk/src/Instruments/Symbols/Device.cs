/*
 * Adapts a Chromeleon device symbol. A device with dynamic properties subscribes to the
 * list-change event of its adaptee's children during construction and re-raises it as
 * CustomVariablesChanged. For such devices the children are offered through GetCustomVariables,
 * while every other device reports an empty custom-variable list. The default get and set
 * properties are looked up as adapters on each read.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
	using Symbols=Dionex.Chromeleon.Common.Symbols.Interfaces;

	internal class Device : Symbol, IDevice
	{
        public Device(ClientSymbols symbols, Symbols.IDevice adaptee)
            : base(symbols, adaptee)
        {
            // Only dynamic devices hook the children list, so CustomVariablesChanged is never
            // raised for other devices.
            if (adaptee.HasDynamicProperties)
            {
                HookUpInternalEvents();
            }
        }

	    public IProperty DefaultGetProperty
	    {
            get
            {
                return Symbols.GetSymbolAdapter<IProperty>(DeviceAdaptee.DefaultGetProperty);
            }
	    }

        public IProperty DefaultSetProperty
        {
            get
            {
                return Symbols.GetSymbolAdapter<IProperty>(DeviceAdaptee.DefaultSetProperty);
            }
        }

        public ISymbolList GetCustomVariables()
        {
            // dynamic device (e.g. custom data collector) mustn't expose the device symbol's children but the custom variables instead
            if (DeviceAdaptee.HasDynamicProperties)
            {
                // A new SymbolList is created on each call rather than cached, unlike
                // Symbol.Children.
                return new SymbolList(Symbols, Adaptee.Children);
            }
            return new SymbolList(Symbols, new EmptySymbolCollection());
        }

        public event EventHandler CustomVariablesChanged;

        Symbols.IDevice DeviceAdaptee
        {
            get { return Adaptee as Symbols.IDevice; }
        }

        /// <summary>
        /// Every kind of list change (add, remove or item change) is forwarded as a plain event
        /// without details.
        /// </summary>
        void OnChildrenChanged(object sender, ListChangedEventArgs e)
        {
            // Handlers run on whatever thread the children list raises ListChanged on, because the
            // subscription was made without a synchronization context.
            if (CustomVariablesChanged != null)
            {
                CustomVariablesChanged(this, System.EventArgs.Empty);
            }
        }

        void HookUpInternalEvents()
        {
            // subscribe without a synchronization context so that the events are not dispatched to the UI thread;
            // the current context is restored afterwards
            SynchronizationContext syncContext = SynchronizationContext.Current;
            try
            {
                SynchronizationContext.SetSynchronizationContext(null);
                Adaptee.Children.ListChanged += OnChildrenChanged;
            }
            finally
            {
                // Runs in finally so the caller's context is restored even if subscribing throws.
                SynchronizationContext.SetSynchronizationContext(syncContext);
            }
        }
	}
}
