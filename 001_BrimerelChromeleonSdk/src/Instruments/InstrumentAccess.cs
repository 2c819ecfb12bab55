using System;
using System.ComponentModel;
using System.Linq;

using Dionex.Chromeleon.Instruments.Client;
using Dionex.Common.Utilities;

using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;

using IInstrument = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IInstrument;
using IInstrumentServer = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IInstrumentServer;
using AuditLevel = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.AuditLevel;

namespace Brimerel.Chromeleon.Sdk.Instruments
{
	/// <summary>
	/// Entry point to the instrument servers of the client. Keeps one adapter per server and per
	/// instrument, so every lookup and every collection hands out the same object.
	/// </summary>
	internal class InstrumentAccess : IInstrumentAccess, IInstrumentAccessHelper
	{
		private readonly object m_Sync = new object();
		private readonly ItemCache<Dionex.Chromeleon.Instruments.Client.IInstrument, IInstrument> m_Instruments = new ItemCache<Dionex.Chromeleon.Instruments.Client.IInstrument, IInstrument>();
		private readonly ItemCache<Dionex.Chromeleon.Instruments.Client.IInstrumentServer, IInstrumentServer> m_Servers = new ItemCache<Dionex.Chromeleon.Instruments.Client.IInstrumentServer, IInstrumentServer>();
		private InstrumentServerCollection m_ServerCollection;
		private InstrumentCollection m_InstrumentCollection;

		#region IInstrumentAccess Members

		public AccessStatus Status
		{
			get
			{
				// Reading the servers makes the client read its settings; a failure leaves LoadError.
				var servers = InstrumentClient.Servers;
				return InstrumentClient.LoadError == null ? AccessStatus.Initialized : AccessStatus.InitializationFailed;
			}
		}

		public INotifyCollection<IInstrumentServer> Servers
		{
			get
			{
				lock (m_Sync)
				{
					// Created on first use, not in the constructor: the collection resolves this
					// service for its adapters.
					if (m_ServerCollection == null)
					{
						m_ServerCollection = new InstrumentServerCollection(InstrumentClient.Servers);
					}
					return m_ServerCollection;
				}
			}
		}

		public INotifyCollection<IInstrument> Instruments
		{
			get
			{
				lock (m_Sync)
				{
					if (m_InstrumentCollection == null)
					{
						// The instruments of all servers in one list, kept in step with the servers'
						// lists. A change of an instrument's own properties (ItemChanged) leaves the
						// list as it is: the host raises those on its threads, also while no scope is open.
						var all = new SafeBindingList<Dionex.Chromeleon.Instruments.Client.IInstrument>();
						Action refill = () =>
						{
							var current = InstrumentClient.Servers.SafeToList(true).SelectMany(server => server.Instruments.SafeToList(true)).ToList();
							all.Clear();
							all.AddMany(current);
						};
						refill();
						foreach (var server in InstrumentClient.Servers.SafeToList(true))
						{
							server.Instruments.ListChanged += (sender, args) =>
							{
								if (args.ListChangedType != ListChangedType.ItemChanged)
								{
									refill();
								}
							};
						}
						m_InstrumentCollection = new InstrumentCollection(all);
					}
					return m_InstrumentCollection;
				}
			}
		}

		public IInstrumentServer FindServer(string hostName)
		{
			if (hostName == null)
			{
				throw new ArgumentNullException("hostName");
			}
			if (Status != AccessStatus.Initialized)
			{
				throw new InvalidOperationException(string.Format(Resources.InstrumentAccessNotInitialized, InstrumentClient.LoadError));
			}

			IInstrumentServer server;
			if (!TryFindServer(hostName, out server))
			{
				throw new ArgumentException(string.Format(Resources.InstrumentServerNotAvailable, hostName), "hostName");
			}
			return server;
		}

		public bool TryFindServer(string hostName, out IInstrumentServer requestedServer)
		{
			var adaptee = InstrumentClient.Servers.SafeToList(true).FirstOrDefault(server => string.Equals(server.Name, hostName, StringComparison.OrdinalIgnoreCase));
			requestedServer = adaptee == null ? null : GetInstrumentServerFromCache(adaptee);
			return requestedServer != null;
		}

		public bool TryFindInstrument(Uri address, out IInstrument requestedInstrument)
		{
			requestedInstrument = null;
			if (address == null)
			{
				return false;
			}

			var adaptee = InstrumentClient.Servers.SafeToList(true)
				.SelectMany(server => server.Instruments.SafeToList(true))
				.FirstOrDefault(instrument => UriHelper.IsUriMatch(instrument.ApplicationUri, address));
			requestedInstrument = adaptee == null ? null : GetInstrumentFromCache(adaptee);
			return requestedInstrument != null;
		}

		public IReadyCheckResultItem CreateReadyCheckResultItem(string message, AuditLevel level, Uri sourceUrl, string deviceName)
		{
			return new ReadyCheckResultItem(new Dionex.Chromeleon.Instruments.Server.ReadyCheckResultItem(message, level.GetAdaptee(), sourceUrl, deviceName));
		}

		#endregion

		#region IInstrumentAccessHelper Members

		/// <summary>
		/// Null where no server has an instrument at the address.
		/// </summary>
		public IInstrument GetOrCreateInstrument(Uri address)
		{
			IInstrument instrument;
			return TryFindInstrument(address, out instrument) ? instrument : null;
		}

		#endregion

		#region Cache

		internal IInstrument GetInstrumentFromCache(Dionex.Chromeleon.Instruments.Client.IInstrument adaptee)
		{
			return m_Instruments.GetOrCreateItem(adaptee, () => new Instrument(adaptee));
		}

		internal IInstrumentServer GetInstrumentServerFromCache(Dionex.Chromeleon.Instruments.Client.IInstrumentServer adaptee)
		{
			return m_Servers.GetOrCreateItem(adaptee, () => new InstrumentServer(adaptee));
		}

		#endregion
	}
}
