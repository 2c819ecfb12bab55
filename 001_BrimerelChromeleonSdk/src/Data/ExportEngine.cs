/*
 * Starts a backup-engine export of the given items into one container file and returns a task that
 * the engine's events complete. Each item must first resolve through the item factory and pass the
 * export privilege check. Any exception thrown before or during the start is logged and faults the
 * returned task instead of escaping the call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dionex.BackupRestore.Engine;
using log4net;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data
{
	internal class ExportEngine : IExportEngine
	{
	    private static readonly ILog s_Logger = LogManager.GetLogger(typeof (ExportEngine));

        public Task ExportToCmbxAsync(IEnumerable<Uri> exportItems, string targetFile, string description,
            CmbxExportOptions exportOptions, CmbxContainerFormat containerFormat, IProgress<double> progress, CancellationToken cancellationToken)
	    {
	        var tcs = new TaskCompletionSource<bool>();
	        try
	        {
                var itemFactory = CmSdk.GetItemFactory();
	            foreach (var exportItem in exportItems)
	            {
	                IDataItem dataItem;
	                // An item that cannot be resolved stops the export before the engine is
	                // created, and the catch below turns it into a faulted task.
	                if(!itemFactory.TryGetItem(exportItem, out dataItem))
	                    throw new InvalidOperationException("Failed to retrieve export item");
                    dataItem.CheckPrivilege("ExportChromeleonData");
	            }
	            var backupEngine = Backup.GetBackupEngine(false, containerFormat.GetContainerVersion());
	            backupEngine.ProgressUpdated += (sender, args) => progress.Report(args.Progress);
	            backupEngine.ErrorOccurred += (sender, args) => tcs.SetException(args.Exception);
	            backupEngine.BackupFinished += (sender, args) =>
	            {
	                progress.Report(100);
                    tcs.SetResult(true);
	            };
	            // Cancellation completes the task with a result, so callers see success rather
	            // than a cancelled task.
	            backupEngine.BackupCancelled += (sender, args) => tcs.SetResult(true);
	            // Cancelling the token after the start asks the engine to stop.
	            cancellationToken.Register(() => backupEngine.Cancel());
	            var compressionPassword = string.Empty;
	            // A token that is already cancelled skips the start, and the task then completes
	            // as a cancelled export does.
	            if(!cancellationToken.IsCancellationRequested)
	                backupEngine.Start(exportItems, targetFile, compressionPassword, description, exportOptions.GetAdaptee(), true);
	            else
	                tcs.TrySetResult(true);
	        }
	        catch (Exception ex)
	        {
	            s_Logger.Error("Export failed", ex);
	            tcs.SetException(ex);
	        }
	        return tcs.Task;
	    }
	}
}
