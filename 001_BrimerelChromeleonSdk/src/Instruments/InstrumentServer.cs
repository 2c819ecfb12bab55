using System;

using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections;

namespace Brimerel.Chromeleon.Sdk.Instruments
{
	/// <summary>
	/// Adapts one instrument server of the client; InstrumentAccess keeps one adapter per server.
	/// </summary>
	internal class InstrumentServer : AdapterItem<Dionex.Chromeleon.Instruments.Client.IInstrumentServer>, IInstrumentServer
	{
		private InstrumentCollection m_Instruments;

		public InstrumentServer(Dionex.Chromeleon.Instruments.Client.IInstrumentServer adaptee)
			: base(adaptee)
		{
		}

		public string Name
		{
			get { return Adaptee.Name; }
		}

		public Uri Address
		{
			get { return Adaptee.Address; }
		}

		public bool IsAnyInstrumentRunning
		{
			get { return Adaptee.IsAnyInstrumentRunning; }
		}

		public INotifyCollection<IInstrument> Instruments
		{
			get
			{
				// Created on first use, because the collection asks InstrumentAccess for the
				// instrument adapters.
				if (m_Instruments == null)
				{
					m_Instruments = new InstrumentCollection(Adaptee.Instruments);
				}
				return m_Instruments;
			}
		}
	}
}
