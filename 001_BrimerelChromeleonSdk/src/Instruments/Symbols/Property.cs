/*
 * Adapts a Chromeleon property and turns changes of its online value into a parameterless event
 * for derived types. One subscription to the online value's PropertyChanged is kept no matter how
 * many handlers are registered. The first registration attaches it and the removal of the last
 * handler detaches it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
	using Symbols=Dionex.Chromeleon.Common.Symbols.Interfaces;

	internal class Property : Symbol, IProperty
	{
        public Property(ClientSymbols symbols, Symbols.IProperty adaptee)
			: base(symbols, adaptee)
		{
		}

        /// <summary>
        /// Combined delegate of all SDK subscribers. Null means nobody is subscribed and the online
        /// value is not hooked.
        /// </summary>
        event EventHandler m_EventHandler;
        protected void RegisterOnlineValueChanged(EventHandler handler)
        {
            // Checked before the handler is added, so the hook happens only on the step from zero
            // to one subscriber.
            if (m_EventHandler == null)
            {
                Dionex.Chromeleon.Common.DataTypes.IValue onlineValue = PropertyAdaptee.OnlineSymbolValue;

                // With no online value nothing is hooked, but the handler is still stored.
                if (onlineValue != null)
                {
                    SynchronizationContext syncContext = SynchronizationContext.Current;
                    try
                    {
                        // Cleared so that the subscription is not bound to the caller's context,
                        // as in Device. The finally block restores the context even if subscribing
                        // throws.
                        SynchronizationContext.SetSynchronizationContext(null);
                        onlineValue.PropertyChanged += OnlineSymbol_PropertyChanged;
                    }
                    finally
                    {
                        SynchronizationContext.SetSynchronizationContext(syncContext);
                    }
                }
            }
            m_EventHandler += handler;
        }

        protected void UnregisterOnlineValueChanged(EventHandler handler)
        {
            m_EventHandler -= handler;
            if (m_EventHandler == null)
            {
                // The online value is fetched again here, and the detach is applied to the object
                // returned now.
                Dionex.Chromeleon.Common.DataTypes.IValue onlineValue = PropertyAdaptee.OnlineSymbolValue;

                if (onlineValue != null)
                {
                    onlineValue.PropertyChanged -= OnlineSymbol_PropertyChanged;
                }
            }
        }

        Symbols.IProperty PropertyAdaptee
        {
            get { return Adaptee as Symbols.IProperty; }
        }

        void OnlineSymbol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of the Value property raise the event. Other notifications from the
            // online value are ignored.
            if (e.PropertyName == "Value" && m_EventHandler != null)
            {
                m_EventHandler(this, EventArgs.Empty);
            }
        }
	}
}
