// Stand-in for the host's backup/restore engine (Dionex.BackupRestore.Engine): the backup engine writes the chosen
// items of the data vault server stand-in, with their children, into a cmbx archive (a zip file: manifest.xml with
// the container version, description and options, and the items as XML; container 1.0 keeps all items in one entry,
// 2.0 one entry per item); the restore engine reads such a file back into a data vault or folder. Both run on a
// worker thread when asked to and report progress (percent), errors, missing privileges, the end or the cancellation
// through their events.
namespace Dionex.BackupRestore.Engine
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using Dionex.Chromeleon.Common.UserManagement.Core;
    using Dionex.Chromeleon.Data;

    [Flags]
    public enum BackupOptions
    {
        None = 0,
        DeleteOriginals = 1,
        IncludeSpectralRawData = 2,
        IncludeMsRawData = 4,
        IncludeVersions = 16
    }

    public enum OverwriteActions { SkipExisting, OverwriteExisting }

    public class OverwriteOptions
    {
        /// <param name="mergeFolders">A folder that exists already takes the restored folder's children (each by the action) instead of being handled as one item.</param>
        public OverwriteOptions(OverwriteActions action, bool mergeFolders)
        {
            Action = action;
            MergeFolders = mergeFolders;
        }

        public OverwriteActions Action { get; private set; }
        public bool MergeFolders { get; private set; }
    }

    public class ProgressUpdatedEventArgs : EventArgs
    {
        public ProgressUpdatedEventArgs(double progress) { Progress = progress; }

        /// <summary>Percent done.</summary>
        public double Progress { get; private set; }
    }

    public class EngineErrorEventArgs : EventArgs
    {
        public EngineErrorEventArgs(Exception exception) { Exception = exception; }

        public Exception Exception { get; private set; }
    }

    public class MissingPrivilegeEventArgs : EventArgs
    {
        public MissingPrivilegeEventArgs(MissingPrivilegeException exception) { MissingPrivilegeException = exception; }

        public MissingPrivilegeException MissingPrivilegeException { get; private set; }
    }

    /// <summary>What backup and restore share: progress, errors, cancellation and the run on a worker thread.</summary>
    public abstract class ArchiveEngine
    {
        internal const string ManifestEntry = "manifest.xml";
        private volatile bool m_Cancelled;

        public event EventHandler<ProgressUpdatedEventArgs> ProgressUpdated;

        public event EventHandler<EngineErrorEventArgs> ErrorOccurred;

        public void Cancel()
        {
            m_Cancelled = true;
        }

        protected bool IsCancelled { get { return m_Cancelled; } }

        protected void Report(double percent)
        {
            ProgressUpdated?.Invoke(this, new ProgressUpdatedEventArgs(percent));
        }

        /// <summary>Runs the work (here or on a worker thread); an exception goes to ErrorOccurred.</summary>
        protected void Run(Action work, bool runAsync)
        {
            WaitCallback run = state =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    ErrorOccurred?.Invoke(this, new EngineErrorEventArgs(ex));
                }
            };
            if (runAsync) ThreadPool.QueueUserWorkItem(run);
            else run(null);
        }

        internal static DataItem Resolve(Uri url)
        {
            var item = DataSourceManager.Instance.GetItem(url) as DataItem;
            if (item == null) throw new DataLayerException(string.Format("{0} was not found.", url));
            return item;
        }
    }

    public static class Backup
    {
        /// <param name="onServer">Whether the target file is on the data vault server's machine; here both are this machine.</param>
        public static BackupEngine GetBackupEngine(bool onServer, Version containerVersion)
        {
            if (containerVersion.Major != 1 && containerVersion.Major != 2) throw new NotSupportedException("No cmbx container version " + containerVersion);
            return new BackupEngine(containerVersion);
        }
    }

    public class BackupEngine : ArchiveEngine
    {
        internal BackupEngine(Version containerVersion)
        {
            ContainerVersion = containerVersion;
        }

        public Version ContainerVersion { get; private set; }

        public event EventHandler BackupFinished;

        public event EventHandler BackupCancelled;

        public void Start(IEnumerable<Uri> items, string targetFile, string password, string description, BackupOptions options, bool runAsync)
        {
            var urls = items.ToList();
            Run(() =>
            {
                if (!string.IsNullOrEmpty(password)) throw new NotSupportedException("This backup engine writes no encrypted archives.");
                var dataItems = urls.Select(Resolve).ToList();
                foreach (var item in dataItems.Where(i => !AccessCheck.HasAccess(i)))
                {
                    throw new DataLayerException(string.Format("No access to {0}.", item.Url));
                }
                int total = dataItems.Sum(i => ItemArchive.Count(i, options)), done = 0;
                var written = new List<XElement>();
                var raw = new Dictionary<string, byte[]>();
                foreach (var item in dataItems)
                {
                    if (IsCancelled) break;
                    var element = ItemArchive.Write(item, options, raw);
                    element.Add(new XAttribute("url", item.Url));
                    written.Add(element);
                    done += ItemArchive.Count(item, options);
                    Report(100.0 * done / total * 0.9);
                }
                if (IsCancelled)
                {
                    BackupCancelled?.Invoke(this, EventArgs.Empty);
                    return;
                }
                WriteArchive(targetFile, description, options, written, raw);
                if ((options & BackupOptions.DeleteOriginals) != 0)
                {
                    foreach (var item in dataItems) item.Delete();
                }
                BackupFinished?.Invoke(this, EventArgs.Empty);
            }, runAsync);
        }

        private void WriteArchive(string targetFile, string description, BackupOptions options, IList<XElement> items, IDictionary<string, byte[]> raw)
        {
            var manifest = new XElement("cmbx", new XAttribute("containerVersion", ContainerVersion), new XAttribute("description", description ?? string.Empty),
                new XAttribute("options", options), new XAttribute("created", DateTime.UtcNow.ToString("o")));
            var entries = new Dictionary<string, XElement>();
            if (ContainerVersion.Major == 1)
            {
                entries.Add("items.xml", new XElement("items", items));
            }
            else
            {
                for (int i = 0; i < items.Count; i++) entries.Add(string.Format("items/{0}.xml", i + 1), items[i]);
            }
            foreach (var entry in entries.Keys)
            {
                manifest.Add(new XElement("entry", new XAttribute("path", entry)));
            }
            var directory = Path.GetDirectoryName(Path.GetFullPath(targetFile));
            Directory.CreateDirectory(directory);
            using (var archive = ZipFile.Open(targetFile, ZipArchiveMode.Create))
            {
                foreach (var entry in new[] { new KeyValuePair<string, XElement>(ManifestEntry, manifest) }.Concat(entries))
                {
                    using (var stream = archive.CreateEntry(entry.Key, CompressionLevel.Optimal).Open())
                    {
                        new XDocument(entry.Value).Save(stream);
                    }
                }
                foreach (var file in raw)
                {
                    using (var stream = archive.CreateEntry(file.Key, CompressionLevel.Optimal).Open())
                    {
                        stream.Write(file.Value, 0, file.Value.Length);
                    }
                }
            }
        }
    }

    public static class Restore
    {
        /// <param name="onServer">Whether the file is on the data vault server's machine; here both are this machine.</param>
        public static RestoreEngine GetRestoreEngine(string fileName, bool onServer, string password)
        {
            if (!string.IsNullOrEmpty(password)) throw new NotSupportedException("This restore engine reads no encrypted archives.");
            return new RestoreEngine(fileName);
        }
    }

    public class RestoreEngine : ArchiveEngine
    {
        internal RestoreEngine(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }

        public event EventHandler<MissingPrivilegeEventArgs> MissingPrivilege;

        public event EventHandler RestoreFinished;

        public event EventHandler RestoreCancelled;

        /// <param name="itemsToRestore">The URLs (as backed up) of the items to restore; null: all.</param>
        public void Start(Uri target, OverwriteOptions overwriteOptions, bool runAsync, IEnumerable<Uri> itemsToRestore)
        {
            var selection = itemsToRestore == null ? null : itemsToRestore.ToList();
            Run(() =>
            {
                var destination = Resolve(target);
                if (!AccessCheck.HasPrivilege(destination, "ImportChromeleonData"))
                {
                    MissingPrivilege?.Invoke(this, new MissingPrivilegeEventArgs(new MissingPrivilegeException("The privilege ImportChromeleonData is missing.")));
                    return;
                }
                // Every item is read before the first one is stored, so a damaged archive changes nothing.
                var raw = new Dictionary<string, byte[]>();
                var items = ReadArchive(raw).Where(e => selection == null || selection.Contains(new Uri((string)e.Attribute("url")))).Select(e => ItemArchive.Read(e, raw)).ToList();
                for (int i = 0; i < items.Count; i++)
                {
                    if (IsCancelled)
                    {
                        RestoreCancelled?.Invoke(this, EventArgs.Empty);
                        return;
                    }
                    Store(destination, items[i], overwriteOptions);
                    Report(100.0 * (i + 1) / items.Count);
                }
                RestoreFinished?.Invoke(this, EventArgs.Empty);
            }, runAsync);
        }

        /// <param name="raw">Takes the raw data files of the archive.</param>
        private IEnumerable<XElement> ReadArchive(IDictionary<string, byte[]> raw)
        {
            using (var archive = ZipFile.OpenRead(FileName))
            {
                var manifestEntry = archive.GetEntry(ManifestEntry);
                if (manifestEntry == null) throw new InvalidDataException(FileName + " is no cmbx archive: it has no manifest.");
                XElement manifest;
                using (var stream = manifestEntry.Open()) manifest = XElement.Load(stream);
                var version = new Version((string)manifest.Attribute("containerVersion"));
                var elements = new List<XElement>();
                foreach (var path in manifest.Elements("entry").Select(e => (string)e.Attribute("path")))
                {
                    var entry = archive.GetEntry(path);
                    if (entry == null) throw new InvalidDataException(string.Format("{0} lacks its entry {1}.", FileName, path));
                    using (var stream = entry.Open())
                    {
                        var root = XElement.Load(stream);
                        elements.AddRange(version.Major == 1 ? root.Elements() : new[] { root });
                    }
                }
                foreach (var entry in archive.Entries.Where(e => e.FullName.StartsWith("raw/", StringComparison.Ordinal)))
                {
                    using (var stream = entry.Open())
                    using (var content = new MemoryStream())
                    {
                        stream.CopyTo(content);
                        raw.Add(entry.FullName, content.ToArray());
                    }
                }
                return elements;
            }
        }

        private static void Store(DataItem parent, DataItem item, OverwriteOptions options)
        {
            var lists = parent.ChildLists;
            var existing = lists == null ? null : lists.Lists.SelectMany(l => l.Items).FirstOrDefault(i => string.Equals(i.Name, item.Name, StringComparison.OrdinalIgnoreCase));
            if (existing != null && options.MergeFolders && existing is FolderBase && item is FolderBase && existing.GetType() == item.GetType())
            {
                foreach (var child in item.ChildLists.Lists.SelectMany(l => l.Items).ToList())
                {
                    item.ListFor(child).RemoveItem(child);
                    child.AttachTo(null);
                    Store(existing, child, options);
                }
                return;
            }
            if (existing != null)
            {
                if (options.Action == OverwriteActions.SkipExisting) return;
                existing.Delete();
            }
            var list = parent.ListFor(item);
            parent.AttachChild(item, list, list.Count);
            ItemArchive.StoreRawFiles(item);
        }
    }
}
