// Part of the stand-ins for the host's method editor, method wizard and instrument view (see
// MethodEditor.cs, MethodWizard.cs, InstrumentView.cs): finds an instrument of the instrument client
// stand-in (stubs/Host/Instruments) and connects to it for the control that shows it.
namespace Dionex.Chromeleon.InstrumentMethodEditor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using Dionex.Chromeleon.Instruments.Client;

    internal sealed class InstrumentConnection : IConnectionDemandsProvider
    {
        private static readonly InstrumentConnection s_Demands = new InstrumentConnection();

        public ConnectionDemands ConnectionDemands { get { return ConnectionDemands.OnlineControl; } }

        public static IEnumerable<IInstrument> Instruments
        {
            get { return InstrumentClient.Servers.SelectMany(server => server.Instruments); }
        }

        public static IInstrument Find(Uri instrumentUri)
        {
            return instrumentUri == null ? null : Instruments.FirstOrDefault(instrument => instrument.ApplicationUri == instrumentUri);
        }

        /// <summary>
        /// Connects to the instrument and calls <paramref name="finished"/> on the owner's thread (through
        /// its message loop) when the connection has completed or failed.
        /// </summary>
        public static void Connect(Control owner, IInstrument instrument, Action<IInstrument> finished)
        {
            // The result comes back through the owner's window, so it gets one now.
            if (!owner.IsHandleCreated)
            {
                var window = owner.Handle;
            }
            PropertyChangedEventHandler handler = null;
            handler = (sender, e) =>
            {
                if (e.PropertyName != InstrumentPropertyNames.Connection
                    || (instrument.Connection != Progress.Completed && instrument.Connection != Progress.Failed))
                {
                    return;
                }
                instrument.PropertyChanged -= handler;
                if (!owner.IsDisposed) owner.BeginInvoke(finished, instrument);
            };
            instrument.PropertyChanged += handler;
            ((IConnectable)instrument).ConnectAsync(s_Demands);
        }
    }
}
