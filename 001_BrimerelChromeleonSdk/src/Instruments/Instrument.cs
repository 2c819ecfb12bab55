/*
 * Wraps a Chromeleon client instrument in the SDK instrument interface: it forwards properties and
 * commands to the adaptee, turns the adaptee's PropertyChanged notifications into its own, and
 * keeps a derived connection state plus cached wrappers for the symbol table, queue control and
 * online audit trail. Commands and property writes are built as one-step online control methods
 * and executed through the adaptee, with failures returned as ready check results instead of
 * exceptions. Connection changes go through UpdateConnection under a lock and are announced first
 * on a private event that ConnectAsync waits on, then publicly. Sampler positions and inject
 * volume types are read from an offline copy of the XML symbol table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Dionex.Chromeleon.Common.DataTypes;
using Dionex.Chromeleon.Common.Symbols.Expressions;
using Dionex.Chromeleon.Common.Symbols.Helper;
using Dionex.Chromeleon.Common.Symbols.Interfaces;
using Dionex.Chromeleon.Common.Symbols.Xml;
using Dionex.Chromeleon.Instruments.Client;
using Dionex.Chromeleon.Instruments.Client.Extensions;
using Dionex.Chromeleon.Instruments.Server;
using Dionex.Chromeleon.InstrumentMethod.Implementation;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Dionex.Common.LogicUtil.TrayLayout;
using Dionex.Common.Utilities;

using log4net;

using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Instruments.Queue;
using Brimerel.Chromeleon.Sdk.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Types;
using Brimerel.Chromeleon.Sdk.Utilities;

using ServerReadyCheckResults = Dionex.Chromeleon.Instruments.Server.ReadyCheckResults;
using ServerReadyCheckResultItem = Dionex.Chromeleon.Instruments.Server.ReadyCheckResultItem;
using AuditLevel = Dionex.Chromeleon.Common.Symbols.Interfaces.AuditLevel;
using IDevice = Dionex.Chromeleon.Common.Symbols.Interfaces.IDevice;
using IProperty = Dionex.Chromeleon.Common.Symbols.Interfaces.IProperty;
using StopOption = Dionex.Chromeleon.Instruments.Client.StopOption;
using Progress = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Progress;
using InstrumentRunState = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.InstrumentRunState;
using MethodCheckOption = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.MethodCheckOption;
using ITypeNumeric = Brimerel.Chromeleon.Sdk.Interfaces.Types.ITypeNumeric;
using QueueControl = Brimerel.Chromeleon.Sdk.Instruments.Queue.QueueControl;
using InstrumentMethodScript = Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;

namespace Brimerel.Chromeleon.Sdk.Instruments
{
	/// <summary>
	/// Most calls into the adaptee run inside InstrumentExtensions.PerformAction, with results
	/// captured in locals by the delegate. Every connection change goes through UpdateConnection,
	/// and the other adaptee notifications are re-raised under this class's own property names.
	/// </summary>
	internal class Instrument : AdapterItem<Dionex.Chromeleon.Instruments.Client.IInstrument>, Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IInstrument, IConnectionDemandsProvider
	{
		/// <summary>
		/// Guards m_Connection so UpdateConnection's compare-and-set and the Connection getter see
		/// a consistent value.
		/// </summary>
		readonly object m_ConnectSync = new object();
		/// <summary>
		/// Guards m_ClientSymbols, and the reads of Adaptee.SymbolTable that go with it, so the
		/// cache and the table it wraps are swapped together.
		/// </summary>
		readonly object m_SymbolsSync = new object();
		private QueueControl m_QueueControlAdapter;
		private AuditTrailMessages m_OnlineAuditTrailAdapter;
		private ClientSymbols m_ClientSymbols;
		bool m_Disposed;
		private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Instrument));
		/// <summary>
		/// The connection progress this wrapper reports, which can differ from the adaptee's own
		/// value; it is written only in UpdateConnection.
		/// </summary>
		private Progress m_Connection;

		/// <summary>
		/// Raised from the adaptee handler before the public PropertyChanged for connection-related
		/// changes, and only when the derived connection value has really changed; ConnectAsync
		/// hooks it to learn when to stop waiting.
		/// </summary>
		private event EventHandler<PropertyChangedEventArgs> PropertySynchronization;

		EventHandler<SamplerPositionsChangedEventArgs> m_SamplerPositionsChanged;
		/// <summary>
		/// Exists only while SamplerPositionsChanged has subscribers; it is created in the event's
		/// add accessor and disposed in its remove accessor.
		/// </summary>
		InjectPositionsMonitor m_InjectPositionsChangeMonitor;

		public Instrument(Dionex.Chromeleon.Instruments.Client.IInstrument adaptee)
			: base(adaptee)
		{
			// The adaptee handler is attached first, so no connection change can be lost between
			// subscribing and the UpdateConnection call below. Reading QueueControl and
			// OnlineAuditTrail here also creates their adapters.
			SubscribeInternal();
			QueueControl.PropertyChanged += OnQueueControlPropertyChanged;
			OnlineAuditTrail.Modified += OnOnlineAuditTrailModified;

			// Seeds m_Connection from the adaptee's current state, because no change event may
			// arrive for a connection that was already established.
			UpdateConnection();
		}

		internal Dionex.Chromeleon.Instruments.Server.IWcfInstrument WcfInstrument
		{
			get
			{
				// Null when the adaptee is not the concrete client Instrument type.
				return (Adaptee as Dionex.Chromeleon.Instruments.Client.Instrument)?.WcfInstrument;
			}
		}

		/// <summary>
		/// Gets the symbols wrapper for the current symbol table of the instrument.
		/// </summary>
		internal ClientSymbols ClientSymbols
		{
			// The wrapper is rebuilt only when the adaptee hands out a different symbol table
			// object, so repeated reads of an unchanged table return the same ClientSymbols. A
			// null table clears the cache and returns null. The SymbolTable change handler also
			// clears the cache, which forces a rebuild on the next read.
			get
			{
				ISymbolTable cmSymbolTable;

				lock (m_SymbolsSync)
				{
					cmSymbolTable = Adaptee.SymbolTable;
					if (cmSymbolTable == null)
					{
						m_ClientSymbols = null;
					}
					else if (m_ClientSymbols == null || m_ClientSymbols.CmSymbolTable != cmSymbolTable)
					{
						m_ClientSymbols = new ClientSymbols(cmSymbolTable);
					}

					return m_ClientSymbols;
				}
			}
		}

		//
		// Summary:
		//     Gets a value indicating whether there are any items in the queue ready to be
		//     run.
		internal bool QueueItemsReady
		{
			get { return Adaptee.QueueItemsReady; }
		}

		/// <summary>
		/// Returns true only when the reported value changes, which lets callers skip duplicate
		/// notifications. A completed connection with no queue items ready is reported as Started.
		/// For example, if the adaptee says Completed and QueueItemsReady is false, m_Connection
		/// becomes Started; when QueueItemsReady later turns true, the same input yields Completed,
		/// the method returns true and Connection change events fire.
		/// </summary>
		private bool UpdateConnection()
		{
			lock (m_ConnectSync)
			{
				Progress newProgress = Adaptee.Connection.GetSdkWrapper();
				bool queueItemsReady = Adaptee.QueueItemsReady;
				if (newProgress == Progress.Completed && !queueItemsReady)
				{
					newProgress = Progress.Started;
				}

				if (m_Connection != newProgress)
				{
					m_Connection = newProgress;
					s_Logger.InfoFormat("Instrument connection changed to: {0}", m_Connection);
					return true;
				}
			}
			return false;
		}

		private void OnPropertySynchronization(PropertyChangedEventArgs args)
		{
			this.PropertySynchronization?.Invoke(this, args);
		}

		private void SubscribeInternal()
		{
			// The handler is attached while no synchronization context is current. The finally
			// block restores the caller's context even if the add accessor throws.
			SynchronizationContext currentContext = SynchronizationContext.Current;
			try
			{
				SynchronizationContext.SetSynchronizationContext(null);
				Adaptee.PropertyChanged += OnAdapteePropertyChanged;
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(currentContext);
			}
		}

		private bool TryGetSymbolValue(string symbolPath, ResolvePathOptions options, out IValue symbolValue)
		{
			symbolValue = null;
			// Returns false without touching the table when the adaptee has no symbol table yet;
			// symbolValue is then null.
			return Adaptee.SymbolTable != null && Adaptee.SymbolTable.TryGetOnlineSymbolValue(symbolPath, options, out symbolValue);
		}

		private void FirePropertyChanged<TProp>(Expression<Func<TProp>> expression)
		{
			if (expression == null)
			{
				throw new ArgumentNullException("expression");
			}

			// Only lambdas whose body is a member access work here, e.g. () => Name raises "Name";
			// for any other body memberExpression is null and the next line throws.
			MemberExpression memberExpression = expression.Body as MemberExpression;
			string memberName = memberExpression.Member.Name;
			NotifyPropertyChanged(memberName);
		}

		private void OnOnlineAuditTrailModified(object sender, EventArgs e)
		{
			FirePropertyChanged(() => OnlineAuditTrail);
		}

		private void OnAdapteePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Both the Connection and QueueItemsReady notifications feed UpdateConnection, because
			// the reported connection depends on both values. The private synchronization event is
			// raised before the public one, so a waiting ConnectAsync sees the already updated
			// m_Connection.
			if (string.Equals(e.PropertyName, InstrumentPropertyNames.Connection))
			{
				if (UpdateConnection())
				{
					OnPropertySynchronization(e);
					FirePropertyChanged(() => Connection);
				}
			}
			else if (string.Equals(e.PropertyName, QueueControlPropertyNames.QueueItemsReady))
			{
				if (UpdateConnection())
				{
					OnPropertySynchronization(e);
					FirePropertyChanged(() => Connection);
				}
			}
			else if (string.Equals(e.PropertyName, InstrumentPropertyNames.Name))
			{
				FirePropertyChanged(() => Name);
			}
			else if (string.Equals(e.PropertyName, InstrumentPropertyNames.RunState))
			{
				FirePropertyChanged(() => RunState);
			}
			else if (string.Equals(e.PropertyName, InstrumentPropertyNames.Controlled))
			{
				FirePropertyChanged(() => Controlled);
			}
			else if (string.Equals(e.PropertyName, InstrumentPropertyNames.UserCanTakeControl))
			{
				FirePropertyChanged(() => UserCanTakeControl);
			}
			else if (string.Equals(e.PropertyName, InstrumentPropertyNames.UserWithControl))
			{
				FirePropertyChanged(() => UserWithControl);
			}
			else if (string.Equals(e.PropertyName, InstrumentPropertyNames.SymbolTable))
			{
				// Dropping the cache makes the next ClientSymbols read wrap the new table, and
				// RootSymbol listeners are told to re-read.
				lock (m_SymbolsSync)
				{
					m_ClientSymbols = null;
				}
				FirePropertyChanged(() => RootSymbol);
			}
			else if (string.Equals(e.PropertyName, InstrumentPropertyNames.Error))
			{
				FirePropertyChanged(() => Error);
			}

			// Runs for every adaptee property change, not just SymbolTable, so the sampler monitor
			// always follows the adaptee's current table.
			if (m_InjectPositionsChangeMonitor != null)
			{
				m_InjectPositionsChangeMonitor.SymbolTable = Adaptee.SymbolTable;
			}
		}

		private void OnQueueControlPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			FirePropertyChanged(() => QueueControl);
		}

		public string Error
		{
			get
			{
				// Maps a null error from the adaptee to an empty string, so callers never see null
				// here.
				string error = Adaptee.Error;
				if (!string.IsNullOrEmpty(error))
				{
					return error;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// All four smart operations go through the same ExecuteSmartStartup server call, and only
		/// the SmartXOperation differs. This overload adds the URL of the software to run.
		/// </summary>
		public IReadyCheckResults ExecuteSmartStartup(Uri url, bool ignoreWarnings)
		{
			if (url == null)
			{
				throw new ArgumentNullException("url");
			}

			ReadyCheckResults results = null;
			InstrumentExtensions.PerformAction(
				delegate
				{
					StartSmartXParameters parameters = new StartSmartXParameters(SmartXOperation.LastSmartOperationSoftware, url);
					results = new ReadyCheckResults(((IOnlineControl)Adaptee).ExecuteSmartStartup(parameters, ignoreWarnings));
				});

			return results;
		}

		public IReadyCheckResults ExecuteSmartStartup(bool ignoreWarnings)
		{
			ReadyCheckResults results = null;
			InstrumentExtensions.PerformAction(
				delegate
				{
					StartSmartXParameters parameters = new StartSmartXParameters(SmartXOperation.LastSmartOperationSmartsOnly);
					results = new ReadyCheckResults(((IOnlineControl)Adaptee).ExecuteSmartStartup(parameters, ignoreWarnings));
				});

			return results;
		}

		public IReadyCheckResults ExecuteSmartStandby(bool ignoreWarnings)
		{
			ReadyCheckResults results = null;
			InstrumentExtensions.PerformAction(
				delegate
				{
					StartSmartXParameters parameters = new StartSmartXParameters(SmartXOperation.StandBy);
					results = new ReadyCheckResults(((IOnlineControl)Adaptee).ExecuteSmartStartup(parameters, ignoreWarnings));
				});

			return results;
		}

		public IReadyCheckResults ExecuteSmartShutdown(bool ignoreWarnings)
		{
			ReadyCheckResults results = null;
			InstrumentExtensions.PerformAction(
				delegate
				{
					StartSmartXParameters parameters = new StartSmartXParameters(SmartXOperation.ShutDown);
					results = new ReadyCheckResults(((IOnlineControl)Adaptee).ExecuteSmartStartup(parameters, ignoreWarnings));
				});

			return results;
		}

		/// <summary>
		/// Returns the adaptee's reply as is; it stays null if the delegate does not assign it.
		/// </summary>
		public string ExecuteExternalDriverCommand(string moduleName, string command)
		{
			string results = null;
			InstrumentExtensions.PerformAction(
				delegate
				{
					results = ((IOnlineControl)Adaptee).ExecuteExternalDriverCommand(moduleName, command);
				});

			return results;
		}

		/// <summary>
		/// The result is true whenever the path resolved, even if its value is null, in which case
		/// the output is empty. A path that doesn't resolve, or a missing symbol table, gives false
		/// and an empty string.
		/// </summary>
		public bool TryGetPropertyValue(string propertyName, PropertyValueFormatOption formatOption, out string propertyValue)
		{
			bool result = false;
			string tempValue = string.Empty;

			InstrumentExtensions.PerformAction(
				delegate
				{
					IValue symbolValue;
					if (TryGetSymbolValue(propertyName, ResolvePathOptions.Default, out symbolValue))
					{
						if (symbolValue == null)
						{
							tempValue = string.Empty;
						}
						else
						{
							// The default format info is cloned, so setting CultureInvariant does
							// not change the symbol's shared format.
							FormatInfo formatInfo = symbolValue.DefaultFormatInfo.Clone() as FormatInfo;
							if (formatInfo != null)
							{
								formatInfo.CultureInvariant = (formatOption != PropertyValueFormatOption.Localized);
								tempValue = symbolValue.ToString(formatInfo);
							}
							else
							{
								tempValue = symbolValue.ToString();
							}
						}

						// What is handed back is the binding value converted with the invariant
						// culture, or an empty string for a null symbol value.
						tempValue = symbolValue != null ? Convert.ToString(symbolValue.BindingValue, CultureInfo.InvariantCulture) : string.Empty; ;
						result = true;
					}
				});

			propertyValue = tempValue;
			return result;
		}

		public IReadyCheckResults ExecuteCommand(string commandName, bool ignoreWarnings)
		{
			// No parameters are passed, so the localized parse option has nothing to parse here.
			return ExecuteCommand(commandName, null, PropertyValueParseOption.Localized, ignoreWarnings);
		}

		public IReadyCheckResults ExecuteCommand(string commandName, Dictionary<string, string> parameters, PropertyValueParseOption parseOption, bool ignoreWarnings)
		{
			if (commandName == null)
			{
				throw new ArgumentNullException("commandName");
			}

			ReadyCheckResults results = null;

			InstrumentExtensions.PerformAction(
				delegate
				{
					try
					{
						// A fresh online control method is built for each call: its Execute stage
						// is created if missing, and its first child is taken as the time step
						// that will hold the single command.
						IMethod method = MethodFactory.CreateMethod(this.Adaptee.SymbolTable, MethodType.OnlineControlMethod);
						IStageNode stage = method.GetStage(OnlineControlStage.Execute.ToString(), true, SyntaxNodeEditContext.None);

						ITimeStepNode timeStep = stage.Children[0] as ITimeStepNode;

						ICommandStepNode command = method.CreateSymbolStep(commandName) as ICommandStepNode;
						if (command == null)
						{
							// An unknown or non-command name gives an error result with the
							// application URI as its source, and nothing is executed.
							List<ServerReadyCheckResultItem> items = new List<ServerReadyCheckResultItem> { new ServerReadyCheckResultItem(Resources.InvalidCommand, AuditLevel.Error, ApplicationUri) };
							ServerReadyCheckResults rcResults = new ServerReadyCheckResults(items);
							results = new ReadyCheckResults(rcResults);
						}
						else
						{
							// Builds text of the form "key = value" joined by the list separator
							// of the chosen culture, skipping empty values. For example, {Flow:
							// "1.5", Temp: ""} gives "Flow = 1.5". With Temp set to "30" and the
							// invariant option, it gives "Flow = 1.5,Temp = 30".
							if (parameters != null && parameters.Count > 0)
							{
								StringBuilder parametersString = new StringBuilder();
								foreach (KeyValuePair<string, string> parameter in parameters.SafeToArray(true))
								{
									if (!string.IsNullOrEmpty(parameter.Value))
									{
										if (parametersString.Length > 0)
										{
											parametersString.Append(parseOption == PropertyValueParseOption.Localized ? CultureInfo.CurrentCulture.TextInfo.ListSeparator : CultureInfo.InvariantCulture.TextInfo.ListSeparator);
										}
										parametersString.AppendFormat(CultureInfo.InvariantCulture, "{0} = {1}", parameter.Key, parameter.Value);
									}
								}

								// The localized flag has to match the separator chosen above, or
								// the parser would split the text at the wrong places.
								command.Parse(parametersString.ToString(), parseOption == PropertyValueParseOption.Localized);
							}

							timeStep.Children.Add(command);
							results = new ReadyCheckResults(((IOnlineControl)this.Adaptee).ExecuteMethod(method, ignoreWarnings));
						}
					}
					catch (ExpressionException e)
					{
						List<ServerReadyCheckResultItem> items = new List<ServerReadyCheckResultItem> { new ServerReadyCheckResultItem(e.Message, AuditLevel.Error, ApplicationUri) };
						ServerReadyCheckResults rcResults = new ServerReadyCheckResults(items);
						results = new ReadyCheckResults(rcResults);
					}
				});

			return results;
		}

		/// <summary>
		/// Works like ExecuteCommand: it builds a one-step online method with a property assignment
		/// and runs it through the adaptee's ready check. An empty string value is allowed and is
		/// passed to the parser.
		/// </summary>
		public IReadyCheckResults RequestPropertyChange(string propertyPath, string propertyValue, PropertyValueParseOption parseOption, bool ignoreWarnings)
		{
			if (propertyPath == null)
			{
				throw new ArgumentNullException("propertyPath");
			}
			if (propertyValue == null)
			{
				throw new ArgumentNullException("propertyValue");
			}

			ReadyCheckResults results = null;

			InstrumentExtensions.PerformAction(
				delegate
				{
					try
					{
						IMethod method = MethodFactory.CreateMethod(this.Adaptee.SymbolTable, MethodType.OnlineControlMethod);
						IStageNode stage = method.GetStage(OnlineControlStage.Execute.ToString(), true, SyntaxNodeEditContext.None);

						ITimeStepNode timeStep = stage.Children[0] as ITimeStepNode;

						// A path that doesn't resolve to a writable property step gives a null
						// cast and an InvalidWritableProperty error result.
						IPropertyStepNode property = method.CreateSymbolStep(propertyPath) as IPropertyStepNode;
						if (property != null)
						{
							// The localized option lets values such as "1,5" be read in the
							// current culture; otherwise the expression is parsed with no options.
							ExpressionParseOptions options = parseOption == PropertyValueParseOption.Localized ? ExpressionParseOptions.Localized : ExpressionParseOptions.None;
							property.ValueExpression.Parse(propertyValue, options);

							timeStep.Children.Add(property);
							results = new ReadyCheckResults(((IOnlineControl)this.Adaptee).ExecuteMethod(method, ignoreWarnings));
						}
						else
						{
							List<ServerReadyCheckResultItem> items = new List<ServerReadyCheckResultItem> { new ServerReadyCheckResultItem(Resources.InvalidWritableProperty, AuditLevel.Error, ApplicationUri) };
							ServerReadyCheckResults rcResults = new ServerReadyCheckResults(items);
							results = new ReadyCheckResults(rcResults);
						}
					}
					catch (ExpressionException e)
					{
						List<ServerReadyCheckResultItem> items = new List<ServerReadyCheckResultItem> { new ServerReadyCheckResultItem(e.Message, AuditLevel.Error, ApplicationUri) };
						ServerReadyCheckResults rcResults = new ServerReadyCheckResults(items);
						results = new ReadyCheckResults(rcResults);
					}
				});

			return results;
		}

		public Progress Connection
		{
			get
			{
				// Returns the derived value kept by UpdateConnection, not the adaptee's raw
				// connection state.
				lock (m_ConnectSync)
				{
					return m_Connection;
				}
			}
		}

		public Uri ApplicationUri
		{
			get
			{
				return Adaptee.ApplicationUri;
			}
		}

		public string Name
		{
			get { return Adaptee.Name; }
		}

		public InstrumentRunState RunState
		{
			get { return Adaptee.RunState.GetSdkWrapper(); }
		}

		public Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols.ISymbol RootSymbol
		{
			get
			{
				// The ClientSymbols getter runs twice here, and each read may rebuild the wrapper
				// if the table changed in between.
				if (ClientSymbols != null)
				{
					return ClientSymbols.RootSymbol;
				}

				return null;
			}
		}

		public string ServerName
		{
			get { return Adaptee.ServerName; }
		}

		public string UniqueName
		{
			get { return Adaptee.UniqueName; }
		}

		/// <summary>
		/// Runs the connect on a task-pool task that blocks until the derived connection leaves
		/// Started, then returns the Connection value at that moment. The state object becomes the
		/// task's AsyncState, which BeginConnect relies on.
		/// </summary>
		private Task<Progress> ConnectAsync(object state)
		{
			var task = Task<Progress>.Factory.StartNew((taskstate) =>
			{
				InstrumentExtensions.PerformAction(
				delegate
				{
					ManualResetEvent resetEvent = new ManualResetEvent(false);

					// Any value other than Started releases the wait, so a connection that falls
					// back or fails also ends it, not only Completed.
					EventHandler<PropertyChangedEventArgs> handler = delegate (object sender, PropertyChangedEventArgs args)
					{
						if (string.Equals(args.PropertyName, InstrumentPropertyNames.Connection)
						|| string.Equals(args.PropertyName, QueueControlPropertyNames.QueueItemsReady))
						{
							if (this.Connection != Progress.Started)
							{
								resetEvent.Set();
							}
						}
					};

					try
					{
						// The handler is attached before the connect request so that no change can
						// slip past. The check after the request covers a connection that is
						// already Completed, for which no further change event would come.
						PropertySynchronization += handler;
						((IConnectable)Adaptee).ConnectAsync(this);

						if (this.Connection == Progress.Completed)
						{
							resetEvent.Set();
						}

						// The wait has no timeout; it ends only when the handler or the check
						// above sets the event.
						resetEvent.WaitOne();

						string error = Adaptee.Error;
						if (!string.IsNullOrEmpty(error))
						{
							s_Logger.Error(error);
						}

						s_Logger.Info("Connection completed");
					}
					finally
					{
						// Detached in finally, so an exception from the connect request does not
						// leave the handler subscribed.
						PropertySynchronization -= handler;
					}
				});

				return Connection;
			}, state);

			return task;
		}

		public Task<Progress> ConnectAsync()
		{
			return ConnectAsync(null);
		}

		/// <summary>
		/// Follows the Begin/End pattern on top of the task: the task itself is the IAsyncResult,
		/// and the callback runs as a continuation after the task finishes, getting the task as its
		/// argument.
		/// </summary>
		public IAsyncResult BeginConnect(AsyncCallback callback, object state)
		{
			var task = ConnectAsync(state);
			if (callback != null)
			{
				task.ContinueWith(t => callback(t));
			}

			return task;
		}

		public Progress EndConnect(IAsyncResult asyncResult)
		{
			// Accepts only the IAsyncResult returned by BeginConnect, because of the cast. Reading
			// Result blocks until the connect finishes and rethrows failures wrapped in
			// AggregateException.
			return ((Task<Progress>)asyncResult).Result;
		}

		/// <summary>
		/// Only requests the disconnect from the adaptee; Connection changes later, when the
		/// adaptee reports it.
		/// </summary>
		public void Disconnect()
		{
			InstrumentExtensions.PerformAction(
				delegate
				{
					((IConnectable)Adaptee).DisconnectAsync(this);
				});
		}

		public bool Controlled
		{
			get { return Adaptee.Controlled; }
		}

		public void ReleaseControl()
		{
			InstrumentExtensions.PerformAction(
				delegate
				{
					((IControllable)Adaptee).ReleaseControl();
				});
		}

		public void TakeControl()
		{
			// Connects synchronously first and waits for the connect task to end; only then is
			// control requested.
			var asyncResult = this.BeginConnect(null, null);
			EndConnect(asyncResult);

			InstrumentExtensions.PerformAction(
				delegate
				{
					((IControllable)Adaptee).TakeControl();
				});
		}

		public bool UserCanTakeControl
		{
			get { return Adaptee.UserCanTakeControl; }
		}

		public string UserWithControl
		{
			get { return Adaptee.UserWithControl; }
		}

		public Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue.IQueueControl QueueControl
		{
			get
			{
				// Created on first read and then reused; the constructor's subscription makes that
				// first read happen during construction.
				if (m_QueueControlAdapter == null)
				{
					m_QueueControlAdapter = new QueueControl(Adaptee.QueueControl, this.Adaptee);
				}

				return m_QueueControlAdapter;
			}
		}

		public IEnumerable<string> GetInjectDeviceNames()
		{
			ISymbolTable instrumentSymbolTable;

			lock (m_SymbolsSync)
			{
				instrumentSymbolTable = Adaptee.SymbolTable;
			}

			if (instrumentSymbolTable != null)
			{
				// Device names come from the online symbol table; the result is an empty sequence
				// while no table is loaded.
				return DeviceHelper.GetInjectDevices(Adaptee.SymbolTable).Select(device => device.Name).ToList();
			}

			return Enumerable.Empty<string>();
		}

		public IPositionResult GetSamplerPositions()
		{
			return GetSamplerPositions(null);
		}

		/// <summary>
		/// Picks an inject device from an offline copy of the symbol table. A null or empty name
		/// means the first inject device; otherwise names are matched ignoring case. An unknown
		/// name gives a failed result with NoInjectDeviceName, and having no inject devices gives
		/// NoInjectDeviceAvailable. A missing symbol table gives SymbolTableNotReady.
		/// </summary>
		public IPositionResult GetSamplerPositions(string injectDeviceName)
		{
			ISymbolTable symbolTable;

			lock (m_SymbolsSync)
			{
				symbolTable = Adaptee.SymbolTable;
			}

			PositionResult positions = new PositionResult();
			if (symbolTable != null)
			{
				IDevice targetInjectDevice = null;

				// Use the offline version of the symbols (n.b. do not ask for the logging)
				ISymbolTable offlineRootSymbol = symbolTable.XmlSymbolTable.CreateOfflineSymbolTable(true).RootSymbol;

				// Get the inject device collection
				var injectDevices = DeviceHelper.GetInjectDevices(offlineRootSymbol).ToList();
				if (injectDevices.Any())
				{
					if (string.IsNullOrEmpty(injectDeviceName))
					{
						targetInjectDevice = injectDevices.FirstOrDefault();
					}
					else
					{
						targetInjectDevice = injectDevices.FirstOrDefault(device => string.Equals(device.Name, injectDeviceName, StringComparison.InvariantCultureIgnoreCase));
						if (targetInjectDevice == null)
						{
							positions.Successful = false;
							positions.ErrorMessage = Resources.NoInjectDeviceName;
						}
					}
				}
				else
				{
					positions.Successful = false;
					positions.ErrorMessage = Resources.NoInjectDeviceAvailable;
				}

				if (targetInjectDevice != null)
				{
					IEnumerable<Dionex.Common.LogicUtil.TrayLayout.RackPosition> rackPositions = null;
					string trayDefinition;
					// A tray definition is used only if it yields at least one rack position;
					// otherwise the positions come from PositionHelper for the device.
					if (targetInjectDevice.TryGetTrayDefinition(out trayDefinition))
					{
						RackDescription rack = new RackDescription(trayDefinition);
						if (rack.Any())
						{
							rackPositions = rack;
						}
					}

					if (rackPositions == null)
					{
						PositionHelper positionHelper = new PositionHelper(targetInjectDevice);
						rackPositions = positionHelper.SamplerPositions();
					}

					// Positions is a lazy projection, so each rack position is wrapped only when
					// the caller enumerates it.
					positions.Positions = rackPositions.Select(rackPosition => new RackPosition(rackPosition));
					positions.Successful = true;
				}
			}
			else
			{
				positions.Successful = false;
				positions.ErrorMessage = Resources.SymbolTableNotReady;
			}

			return positions;
		}

		public event EventHandler<SamplerPositionsChangedEventArgs> SamplerPositionsChanged
		{
			add
			{
				// The monitor is created on the first subscription and watches the table current
				// at that moment; later tables reach it through the adaptee change handler.
				m_SamplerPositionsChanged += value;
				if (m_SamplerPositionsChanged.GetInvocationList().Length > 0 && m_InjectPositionsChangeMonitor == null)
				{
					m_InjectPositionsChangeMonitor = new InjectPositionsMonitor(Adaptee.SymbolTable, OnInjectPositionsChangeMonitorSamplerPositionsChanged);
				}
			}
			remove
			{
				m_SamplerPositionsChanged -= value;
				// Once the last handler is removed the delegate becomes null, and the monitor is
				// disposed so it no longer watches the symbol table.
				if (m_SamplerPositionsChanged == null || m_SamplerPositionsChanged.GetInvocationList().Length == 0)
				{
					if (m_InjectPositionsChangeMonitor != null)
					{
						m_InjectPositionsChangeMonitor.Dispose();
						m_InjectPositionsChangeMonitor = null;
					}
				}
			}
		}

		private void OnInjectPositionsChangeMonitorSamplerPositionsChanged(SamplerPositionsChangedEventArgs args)
		{
			// Re-raises the monitor's change with this instrument as sender, provided anyone is
			// still subscribed.
			if (m_SamplerPositionsChanged != null)
			{
				m_SamplerPositionsChanged(this, args);
			}
		}

		public IAuditTrailMessages OnlineAuditTrail
		{
			get
			{
				// Created on first read and then reused; the constructor's subscription to
				// Modified makes that first read happen during construction.
				if (m_OnlineAuditTrailAdapter == null)
				{
					m_OnlineAuditTrailAdapter = new AuditTrailMessages(Adaptee.EventLog);
				}

				return m_OnlineAuditTrailAdapter;
			}
		}

		public IReadyCheckResults CheckMethod(IInstrumentMethod method, MethodCheckOption methodCheckOption)
		{
			if (method == null)
			{
				throw new ArgumentNullException("method");
			}

			ReadyCheckResults results = null;
			InstrumentExtensions.PerformAction(
				delegate
				{
					// The method must be an SDK adapter that wraps a Chromeleon data instrument
					// method; any other implementation is rejected with an SdkException, which is
					// thrown from inside PerformAction.
					IDataItemAdapter itemAdapter = method as IDataItemAdapter;
					if (itemAdapter == null)
					{
						throw new SdkException(Resources.InternalError);
					}
					Dionex.Chromeleon.Data.IInstrumentMethod autDataItem = itemAdapter.Adaptee as Dionex.Chromeleon.Data.IInstrumentMethod;
					if (autDataItem == null)
					{
						throw new SdkException(Resources.InternalError);
					}

					results = new ReadyCheckResults(((IOnlineControl)this.Adaptee).CheckMethod(autDataItem.Method, methodCheckOption.GetAdaptee()));
				});

			return results;
		}

		public IReadyCheckResults ExecuteMethod(IInstrumentMethod method, bool ignoreWarnings)
		{
			if (method == null)
			{
				throw new ArgumentNullException("method");
			}

			ReadyCheckResults results = null;
			InstrumentExtensions.PerformAction(
				delegate
				{
					// A script of any other type yields a warning result naming the method URL,
					// and nothing is executed. A null script is passed on to the unwrap and
					// execute path.
					if (method.Script != null && method.Script.ScriptType != InstrumentMethodScript.ScriptType.OnlineControl)
					{
						ServerReadyCheckResultItem itemError = new ServerReadyCheckResultItem(Resources.ExecuteMethodWrongScriptType, AuditLevel.Warning, method.Url);
						ServerReadyCheckResults rcResults = new ServerReadyCheckResults(new List<ServerReadyCheckResultItem>() { itemError });
						results = new ReadyCheckResults(rcResults);
					}
					else
					{
						IDataItemAdapter itemAdapter = method as IDataItemAdapter;
						if (itemAdapter == null)
						{
							throw new SdkException(Resources.InternalError);
						}
						Dionex.Chromeleon.Data.IInstrumentMethod autDataItem = itemAdapter.Adaptee as Dionex.Chromeleon.Data.IInstrumentMethod;
						if (autDataItem == null)
						{
							throw new SdkException(Resources.InternalError);
						}

						results = new ReadyCheckResults(((IOnlineControl)this.Adaptee).ExecuteMethod(autDataItem.Method, ignoreWarnings));
					}
				});

			return results;
		}

		public void SetDxControlOperationMode(bool newDxControlOperationMode)
		{
			InstrumentExtensions.PerformAction(
				delegate
				{
					((IDxControlExtensions)this.Adaptee).SetDxControlOperationMode(newDxControlOperationMode);
				});
		}

		public void PauseQueueRunAfterEachInjection(bool pauseAfterEachInjection)
		{
			InstrumentExtensions.PerformAction(
				delegate
				{
					((IDxControlExtensions)this.Adaptee).PauseQueueRunAfterEachInjection(pauseAfterEachInjection);
				});
		}

		public void ContinueToNextStage()
		{
			InstrumentExtensions.PerformAction(
				delegate
				{
					((IDxControlExtensions)this.Adaptee).ContinueToNextStage();
				});
		}

		public void ContinueToNextInjection()
		{
			InstrumentExtensions.PerformAction(
				delegate
				{
					((IDxControlExtensions)this.Adaptee).ContinueToNextInjection();
				});
		}

		public void PauseAfterInjection()
		{
			InstrumentExtensions.PerformAction(
				delegate
				{
					// Implemented as a queue stop with the AfterInjection option, so the run is
					// halted after the current injection and not at once.
					this.Adaptee.QueueControl.StopQueue(StopOption.AfterInjection);
				});
		}

		public ITypeNumeric GetInjectVolumeType()
		{
			return GetInjectVolumeType(null);
		}

		/// <summary>
		/// Returns null in every failure case: no symbol table, no XML symbols, no inject devices,
		/// a name that matches no device (matched ignoring case), no inject volume property, or a
		/// value type that isn't numeric. Unlike GetSamplerPositions, it gives no error message.
		/// </summary>
		public ITypeNumeric GetInjectVolumeType(string injectDeviceName)
		{
			ITypeNumeric result = null;

			if (Adaptee.SymbolTable != null)
			{
				// Use the XML version of the symbols
				IXmlSymbolTable xmlSymbols = Adaptee.SymbolTable.XmlSymbolTable;
				if (xmlSymbols != null)
				{
					IDevice targetInjectDevice = null;

					// Use the offline version of the symbols (n.b. do not ask for the logging)
					ISymbolTable offlineRootSymbol = xmlSymbols.CreateOfflineSymbolTable(true).RootSymbol;

					// Get the inject device collection
					var injectDevices = DeviceHelper.GetInjectDevices(offlineRootSymbol).ToList();
					if (injectDevices.Any())
					{
						if (string.IsNullOrEmpty(injectDeviceName))
						{
							targetInjectDevice = injectDevices.FirstOrDefault();
						}
						else
						{
							targetInjectDevice = injectDevices.FirstOrDefault(device => string.Equals(device.Name, injectDeviceName, StringComparison.InvariantCultureIgnoreCase));
						}
					}

					if (targetInjectDevice != null)
					{
						IProperty injectVolumeProperty = GenericSampler.GetInjectVolumeProperty(targetInjectDevice);
						if (injectVolumeProperty != null && injectVolumeProperty.ValueType != null)
						{
							result = TypeCache.GetSdkWrapper(injectVolumeProperty.ValueType) as ITypeNumeric;
						}
					}
				}
			}

			return result;
		}

		#region Generic symbols

		/// <summary>
		/// A generic symbol is the child of the device with the generic name: a custom variable or a
		/// special symbol of the device.
		/// </summary>
		private IValue GetGenericSymbolOnlineValue(string deviceName, string genericName)
		{
			if (deviceName == null)
			{
				throw new ArgumentNullException("deviceName");
			}
			if (genericName == null)
			{
				throw new ArgumentNullException("genericName");
			}

			IValue symbolValue = null;
			InstrumentExtensions.PerformAction(
				delegate
				{
					// The path is the device and generic name joined by a dot, e.g. "Pump" and
					// "Flow" give "Pump.Flow". A failed lookup leaves symbolValue null.
					TryGetSymbolValue(deviceName + "." + genericName, ResolvePathOptions.Default, out symbolValue);
				});
			return symbolValue;
		}

		public bool TryGetGenericSymbolValue(string deviceName, string genericName, out Brimerel.Chromeleon.Sdk.Interfaces.Types.IStringValue value)
		{
			// The overload is chosen by the caller's out type, and the online value must be of the
			// matching kind: a numeric symbol asked for as a string gives false.
			var cmValue = GetGenericSymbolOnlineValue(deviceName, genericName) as Dionex.Chromeleon.Common.DataTypes.IStringValue;
			value = cmValue == null ? null : new Brimerel.Chromeleon.Sdk.Types.StringValue(cmValue);
			return value != null;
		}

		public bool TryGetGenericSymbolValue(string deviceName, string genericName, out Brimerel.Chromeleon.Sdk.Interfaces.Types.INumericValue value)
		{
			var cmValue = GetGenericSymbolOnlineValue(deviceName, genericName) as Dionex.Chromeleon.Common.DataTypes.INumericValue;
			value = cmValue == null ? null : new Brimerel.Chromeleon.Sdk.Types.NumericValue(cmValue);
			return value != null;
		}

		/// <summary>
		/// The value is parsed invariantly and set like any other property, through the ready check.
		/// </summary>
		public IReadyCheckResults SetGenericSymbolValue(string deviceName, string genericName, string value, bool ignoreWarnings)
		{
			if (deviceName == null)
			{
				throw new ArgumentNullException("deviceName");
			}
			if (genericName == null)
			{
				throw new ArgumentNullException("genericName");
			}
			// The null check on value is left to RequestPropertyChange.
			return RequestPropertyChange(deviceName + "." + genericName, value, PropertyValueParseOption.None, ignoreWarnings);
		}

		/// <summary>
		/// Null where the instrument has no such symbol.
		/// </summary>
		public string GetGenericSymbolValue(string deviceName, string symbolName, PropertyValueFormatOption formatOption)
		{
			if (deviceName == null)
			{
				throw new ArgumentNullException("deviceName");
			}
			if (symbolName == null)
			{
				throw new ArgumentNullException("symbolName");
			}
			string value;
			// The value comes from TryGetPropertyValue, so a symbol that resolves to null gives an
			// empty string and not null.
			return TryGetPropertyValue(deviceName + "." + symbolName, formatOption, out value) ? value : null;
		}

		/// <summary>
		/// Online values are there while the connection is complete and the symbol table is known.
		/// </summary>
		public bool OnlineValuesReady
		{
			get { return Connection == Progress.Completed && Adaptee.SymbolTable != null; }
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The event is read twice, so a handler removed in between can still make the call after
		/// the null check pass.
		/// </summary>
		protected virtual void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Releases the resources used by the Instrument.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// m_Disposed makes repeated calls do nothing. Only the disposing path detaches
			// handlers and disconnects.
			if (!m_Disposed)
			{
				if (disposing)
				{
					if (Adaptee != null)
					{
						// The handler is detached before the disconnect request, so the
						// disconnect's own notifications no longer reach this wrapper.
						Adaptee.PropertyChanged -= OnAdapteePropertyChanged;
						((IConnectable)Adaptee).DisconnectAsync(this);
					}

					// Reading QueueControl creates the adapter if none exists yet.
					if (QueueControl != null)
					{
						QueueControl.PropertyChanged -= OnQueueControlPropertyChanged;
					}
				}

				m_Disposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region IConnectionDemandsProvider Members

		public ConnectionDemands ConnectionDemands
		{
			// Always OnlineControl, whatever state the instrument is in.
			get { return ConnectionDemands.OnlineControl; }
		}

		#endregion
	}
}
