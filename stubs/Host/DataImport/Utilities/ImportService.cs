// Stand-in for the host's data import utilities (Brimerel.DataImport.Utilities): an import task and the worker
// that runs import tasks. Where the host starts its DataImporter program for the tasks, this stand-in does the
// same work in process: the task's importer reads the file, and a sequence with the injections read is created
// in the destination folder of the data vault server stand-in; messages and task states go to the listeners.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Dionex.Chromeleon.Data;
using Brimerel.DataImport.Utilities.ImportService;

namespace Brimerel.DataImport.Utilities
{
	/// <summary>One file to import into a folder with one importer.</summary>
	public class ImportTask
	{
		public ImportTask(FileInfo file, Uri destination, IImportPluginInfo plugin, string preferredSequenceName, string methodFolder, string eWorkflowType, string eWorkflowTags)
		{
			File = file;
			Destination = destination;
			Plugin = plugin;
			PreferredSequenceName = preferredSequenceName;
			MethodFolder = methodFolder;
			EWorkflowType = eWorkflowType;
			EWorkflowTags = eWorkflowTags;
		}

		public FileInfo File { get; private set; }
		public Uri Destination { get; private set; }
		public IImportPluginInfo Plugin { get; private set; }
		public string PreferredSequenceName { get; private set; }
		public string MethodFolder { get; private set; }
		public string EWorkflowType { get; private set; }
		public string EWorkflowTags { get; private set; }
	}
}

namespace Brimerel.DataImport.Utilities.ImportService
{
	public enum TaskState { NotStarted, Working, Done, DoneButHadWarnings, Cancelled, Error }

	public class LogEventArgs : EventArgs
	{
		public enum EventSeverity { Info, Warning, Error }

		public LogEventArgs(ImportTask task, EventSeverity severity, string message)
		{
			Task = task;
			Severity = severity;
			Message = message;
		}

		public ImportTask Task { get; private set; }
		public EventSeverity Severity { get; private set; }
		public string Message { get; private set; }
	}

	public class TaskStateChangedEventArgs : EventArgs
	{
		public TaskStateChangedEventArgs(ImportTask task, TaskState state)
		{
			Task = task;
			State = state;
		}

		public ImportTask Task { get; private set; }
		public TaskState State { get; private set; }
	}

	/// <summary>Runs the import tasks one after the other on a background thread.</summary>
	public class ServiceBackgroundWorker : BackgroundWorker
	{
		private readonly ReadOnlyCollection<ImportTask> m_Tasks;

		/// <param name="dataImporterPath">The host's DataImporter program; this stand-in does its work in process.</param>
		public ServiceBackgroundWorker(ReadOnlyCollection<ImportTask> tasks, string dataImporterPath)
		{
			m_Tasks = tasks;
			DataImporterPath = dataImporterPath;
			WorkerSupportsCancellation = true;
		}

		public string DataImporterPath { get; private set; }

		public event EventHandler<LogEventArgs> LogEventReceived;

		public event EventHandler<TaskStateChangedEventArgs> TaskStateChanged;

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			foreach (var task in m_Tasks)
			{
				if (CancellationPending)
				{
					SetState(task, TaskState.Cancelled);
					continue;
				}
				SetState(task, TaskState.Working);
				bool hadWarnings = false;
				try
				{
					Run(task, message =>
					{
						hadWarnings = true;
						Log(task, LogEventArgs.EventSeverity.Warning, message);
					});
					SetState(task, hadWarnings ? TaskState.DoneButHadWarnings : TaskState.Done);
				}
				catch (Exception ex)
				{
					Log(task, LogEventArgs.EventSeverity.Error, ex.Message);
					SetState(task, TaskState.Error);
				}
			}
		}

		private void Run(ImportTask task, Action<string> warning)
		{
			var destination = DataSourceManager.Instance.GetItem(task.Destination) as IParentItem;
			if (destination == null) throw new InvalidOperationException("The destination " + task.Destination + " was not found.");
			var node = task.Plugin as ImporterNode;
			if (node == null) throw new InvalidOperationException("The importer " + task.Plugin.Name + " is no importer add-in.");
			if (!string.IsNullOrEmpty(task.MethodFolder)) warning(task.Plugin.Name + " reads no instrument methods; the method folder is not used.");
			if (!string.IsNullOrEmpty(task.EWorkflowType)) warning(task.Plugin.Name + " makes no eWorkflow sequences; the eWorkflow type and tags are not used.");

			Log(task, LogEventArgs.EventSeverity.Info, string.Format("Reading {0} with {1}", task.File.FullName, task.Plugin.Name));
			var injections = node.CreateImporter().Read(task.File.FullName, warning);

			var baseName = string.IsNullOrEmpty(task.PreferredSequenceName) ? Path.GetFileNameWithoutExtension(task.File.Name) : task.PreferredSequenceName;
			var name = baseName;
			for (int n = 2; destination.Children.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)); n++)
			{
				name = string.Format("{0} ({1})", baseName, n);
			}
			if (name != baseName) warning(string.Format("{0} already holds {1}; the sequence is named {2}.", destination.Name, baseName, name));

			var sequence = new Sequence(name) { Title = "Imported from " + task.File.Name };
			foreach (var read in injections)
			{
				var injection = new Injection(read.Name);
				var type = SampleType.Unknown;
				if (read.SampleType != null && !Enum.TryParse(read.SampleType, true, out type))
				{
					warning(string.Format("{0}: unknown sample type \"{1}\", imported as Unknown.", read.Name, read.SampleType));
				}
				injection.Type.Value = (int)type;
				injection.Status.Value = (int)InjectionStatus.Finished;
				injection.Position.Value = read.Position ?? string.Empty;
				if (read.Volume.HasValue) injection.InjectVolume.Value = read.Volume;
				injection.Comment.Value = read.Comment ?? string.Empty;
				sequence.Injections.Add(injection);
			}
			destination.Children.Add(sequence);
			Log(task, LogEventArgs.EventSeverity.Info, string.Format("Imported {0} injections into {1}", injections.Count, sequence.Url));
		}

		private void Log(ImportTask task, LogEventArgs.EventSeverity severity, string message)
		{
			LogEventReceived?.Invoke(this, new LogEventArgs(task, severity, message));
		}

		private void SetState(ImportTask task, TaskState state)
		{
			TaskStateChanged?.Invoke(this, new TaskStateChangedEventArgs(task, state));
		}
	}
}
