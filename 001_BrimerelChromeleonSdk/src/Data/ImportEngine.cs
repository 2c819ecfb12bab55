using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Dionex.BackupRestore.Engine;
using Mono.Addins;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.ImportService;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Chromeleon data import engine, enables import of Chromeleon and non-Chromeleon data
	/// </summary>
	internal class ImportEngine : IImportEngine
	{
		private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(typeof(ImportEngine));
		private const string DataImportAddinRoot = "Brimerel.DataImport.Utilities, Culture=neutral, PublicKeyToken=f1413f165c7768f2";
		private const string DataImporterExecutable = "DataImporter.exe";

		private List<IImportPluginInfo> m_ImportPluginInfos;
		private readonly object m_Sync = new object();

		private IEnumerable<IImportPluginInfo> ImportPlugins
		{
			get
			{
				lock (m_Sync)
				{
					// The list is assigned before loading so a failed initialization is not
					// retried; later calls see an empty list rather than null.
					if (m_ImportPluginInfos == null)
					{
						m_ImportPluginInfos = new List<IImportPluginInfo>();
						try
						{
							// The add-in root assembly is loaded before AddinManager.Initialize so
							// the add-in engine can find it in the current domain.
							Assembly.Load(DataImportAddinRoot);
							AddinManager.Initialize("[CommonApplicationData]/Mivotor/Chromeleon/Addins", CmSdkScope.GetChromeleonBinPath());
							// Passing null gives the registry update no progress monitor.
							AddinManager.Registry.Update(null);
							var importAddinManager = new ImportAddinManager();
							m_ImportPluginInfos.AddRange(importAddinManager.GetImportPlugins());
						}
						catch (Exception ex)
						{
							s_Logger.Error("Failed to initialize the import plugin system", ex);
						}
					}
				}
				// Returned outside the lock; callers enumerate the shared list, so it must not be
				// changed after the first build.
				return m_ImportPluginInfos;
			}
		}

		/// <summary>
		/// Imports a .cmbx file to a folder.
		/// </summary>
		/// <param name="destinationUrl">Folder where import will take place</param>
		/// <param name="fileToImport">File to import</param>
		/// <param name="overwriteExisting">Overwrite results if any exist from a previous import</param>
		/// <param name="progress">Progress of the import</param>
		/// <param name="cancellationToken">Cancels the import</param>
		/// <returns>Asynchronous task to be canceled or monitored for start and/or completion of the transaction</returns>
		public Task ImportCmbxAsync(Uri destinationUrl, FileInfo fileToImport, bool overwriteExisting, IProgress<double> progress, CancellationToken cancellationToken)
		{
			// The result type is unused; the task only signals completion, failure or
			// cancellation.
			var tcs = new TaskCompletionSource<bool>();
			try
			{
				var factory = CmSdk.GetItemFactory();
				if (!factory.TryGetItem<IParentItem>(destinationUrl, out var dest))
				{
					throw new InvalidOperationException(Resources.FailedImportDestinationUrl);
				}
				if (!(dest is IFolder) && !(dest is IDataVault))
				{
					throw new InvalidOperationException(Resources.WrongImportDestinationUrl);
				}

				// Check privilege now, don't wait until the import has started to check
				dest.CheckPrivilege("ImportChromeleonData");

				var restoreEngine = Restore.GetRestoreEngine(fileToImport.FullName, false, null);
				// The progress argument is dereferenced on every update, so a null progress fails
				// here at the first report.
				restoreEngine.ProgressUpdated += (sender, args) => progress.Report(args.Progress);
				// The engine events call SetException or SetResult; if more than one fires, the
				// second call throws inside the event handler.
				restoreEngine.MissingPrivilege += (sender, args) => tcs.SetException(args.MissingPrivilegeException);
				restoreEngine.ErrorOccurred += (sender, args) => tcs.SetException(args.Exception);
				restoreEngine.RestoreFinished += (sender, args) =>
				{
					progress.Report(100.0);
					tcs.SetResult(true);
				};
				restoreEngine.RestoreCancelled += (sender, args) =>
				{
					// Cancellation completes the task successfully rather than as cancelled, so
					// callers cannot tell a cancelled restore from a finished one by the task
					// state.
					tcs.SetResult(true);
				};

				var overwrite = overwriteExisting ? OverwriteActions.OverwriteExisting : OverwriteActions.SkipExisting;
				var overwriteOptions = new OverwriteOptions(overwrite, true);

				// Registering before Start means a cancel arriving during Start still reaches the
				// engine; if the token is already cancelled the callback runs at once.
				cancellationToken.Register(() => restoreEngine.Cancel());
				// If cancellation was already requested the restore never starts and no event
				// fires, so the returned task is completed here as a cancelled restore is.
				if (!cancellationToken.IsCancellationRequested)
				{
					restoreEngine.Start(destinationUrl, overwriteOptions, true, null);
				}
				else
				{
					tcs.TrySetResult(true);
				}
			}
			catch (Exception ex)
			{
				// Logs the FileInfo itself, which gives only its path text.
				s_Logger.Error($"Import failed for: '{fileToImport}'", ex);
				tcs.SetException(ex);
			}
			return tcs.Task;
		}

		/// <summary>
		/// Imports a non-Chromeleon file to a folder. Named import functions are automatically
		/// detected based on the file extension.
		/// </summary>
		/// <param name="destinationUrl">Folder where import will take place</param>
		/// <param name="fileToImport">File to import</param>
		/// <param name="preferredSequenceName">Default name to use for the sequence</param>
		/// <returns>Import results when the task is complete</returns>
		public Task<IImportResult> ImportNonChromeleonDataAsync(Uri destinationUrl, FileInfo fileToImport, string preferredSequenceName)
		{
			return ImportNonChromeleonDataAsync(destinationUrl, fileToImport, preferredSequenceName, string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// Imports a non-Chromeleon file to a folder. Named import functions are automatically
		/// detected based on the file extension.
		/// </summary>
		/// <param name="destinationUrl">Folder where import will take place</param>
		/// <param name="fileToImport">File to import</param>
		/// <param name="preferredSequenceName">Default name to use for the sequence</param>
		/// <param name="methodFolder">The Instrument Method folder path in Instrument Methods on which which all the methods referenced by
		/// the import has to be crawled</param>
		/// <param name="eWorkflowType">The type of the eWorkflow imported from eWorkflows Manager</param>
		/// <param name="eWorkflowTags">All the tags that are suffixed to the Item Name with a specefic escape character</param>
		/// <returns>Import results when the task is complete</returns>
		public Task<IImportResult> ImportNonChromeleonDataAsync(Uri destinationUrl, FileInfo fileToImport, string preferredSequenceName, string methodFolder, string eWorkflowType, string eWorkflowTags)
		{
			// Messages from the importer accumulate here and are handed back as the task result.
			var importResult = new ImportResult();
			var tcs = new TaskCompletionSource<IImportResult>();
			try
			{
				var factory = CmSdk.GetItemFactory();
				if (!factory.TryGetItem<IParentItem>(destinationUrl, out var dest))
				{
					throw new InvalidOperationException(Resources.FailedImportDestinationUrl);
				}
				if (!(dest is IFolder) && !(dest is IDataVault))
				{
					throw new InvalidOperationException(Resources.WrongImportDestinationUrl);
				}

				// The first plug-in whose CanImport accepts the file wins, so plug-in order
				// decides between overlapping formats. If plug-in loading failed the list is empty
				// and this always reports no plug-in found.
				var plugin = ImportPlugins.FirstOrDefault(ip => ip.CanImport(fileToImport.FullName));
				if (plugin == null)
				{
					tcs.SetException(new InvalidOperationException(Resources.NoImportPluginFound));
					return tcs.Task;
				}

				var task = new ImportTask(fileToImport, destinationUrl, plugin, preferredSequenceName, methodFolder, eWorkflowType, eWorkflowTags);
				var chromeleonBinDir = CmSdkScope.GetChromeleonBinPath();
				var dataImporterPath = Path.Combine(chromeleonBinDir, DataImporterExecutable);
				// The import runs through the DataImporter executable beside the Chromeleon
				// binaries, with this single task.
				var worker = new ServiceBackgroundWorker(new List<ImportTask> { task }.AsReadOnly(), dataImporterPath);
				worker.LogEventReceived += (sender, args) =>
				{
					switch (args.Severity)
					{
						case LogEventArgs.EventSeverity.Info:
							importResult.AddMessage(args.Message, ImportResult.MessageType.Info);
							break;
						case LogEventArgs.EventSeverity.Warning:
							importResult.AddMessage(args.Message, ImportResult.MessageType.Warning);
							break;
						case LogEventArgs.EventSeverity.Error:
							importResult.AddMessage(args.Message, ImportResult.MessageType.Error);
							break;
						default:
							s_Logger.WarnFormat("Unknown import log event: '{0}'", args.Severity);
							break;
					}
				};
				worker.TaskStateChanged += (sender, args) =>
				{
					switch (args.State)
					{
						// Both success states return the same result; warnings are visible only
						// through the collected messages.
						case TaskState.Done:
						case TaskState.DoneButHadWarnings:
							tcs.SetResult(importResult);
							break;
						case TaskState.Cancelled:
							tcs.SetCanceled();
							break;
						// Error completes the task with the collected result; its error messages
						// are in the result.
						case TaskState.Error:
							tcs.TrySetResult(importResult);
							break;
						case TaskState.NotStarted:
						case TaskState.Working:
							break;
						default:
							s_Logger.WarnFormat("Unknown import task state: '{0}'", args.State);
							break;
					}
					s_Logger.Info("Log Event Received");
				};
				worker.RunWorkerAsync();
			}
			catch (Exception ex)
			{
				// Unlike the Cmbx path this dereferences fileToImport, so a null file throws here
				// inside the catch.
				s_Logger.Error($"Import failed for: '{fileToImport.FullName}'", ex);
				tcs.SetException(ex);
			}
			return tcs.Task;
		}

		/// <summary>
		/// Gets the importers supported by the Chromeleon data engine
		/// </summary>
		/// <returns>Collection of supported importers</returns>
		public IEnumerable<IImporterInfo> GetSupportedImporters()
		{
			// Iterated lazily, so the plug-in system is first initialized when the caller
			// enumerates, not when this method is called.
			foreach (var plugin in ImportPlugins)
			{
				yield return new ImporterInfo(plugin);
			}
		}
	}
}
