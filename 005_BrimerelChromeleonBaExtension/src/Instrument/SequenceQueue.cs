using System;
using System.IO;
using System.Threading;
using System.Xml;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brimerel.Bootstrapper.Interfaces;

namespace Brimerel.Chromeleon.BaExtension.Instrument
{
    /// <summary>
    /// Queries the sequence queue.
    /// </summary>
    internal static class SequenceQueue
    {
        /// <summary>
        /// XPath selecting all sequence queue active items.
        /// </summary>
        private const string ItemXPath = "RunningQueues[@value > '0']";

        /// <summary>
        /// Maximum read retries should the file be locked (i.e., used by a different process).
        /// </summary>
        private const int MaxReadRetries = 10;

        /// <summary>
        /// Name of the sequence queue status file.
        /// </summary>
        private const string SequenceQueueFileName = "LocalInstrumentServerStatus.xml";

        /// <summary>
        /// Time wait between two read attempts.
        /// </summary>
        private static readonly TimeSpan ReadRetryWait = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Gets the path to the sequence queue status file.
        /// </summary>
        /// <value>Path to the sequence queue status file.</value>
        private static string SequenceQueueFilePath
        {
            // Built from the Burn CommonAppDataFolder variable each time it is read, so the path
            // follows any change to that variable.
            get
            {
                try
                {
                    return Path.Combine(
                        Path.Combine(BootstrapperApplicationExtensionBase.Burn.Variables.GetString("CommonAppDataFolder"),
                            @"Mivotor\Chromeleon"),
                        SequenceQueueFileName);
                }
                catch (Exception problem)
                {
                    BootstrapperApplicationExtensionBase.Logger.LogError("[SequenceQueues]", problem);

                    // An empty path makes File.Exists return false, so a path error is treated the
                    // same as no status file, meaning no active queues.
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Creates a stream of the "LocalInstrumentServerStatus.xml" file.
        /// </summary>
        /// <returns>
        /// Stream of the "LocalInstrumentServerStatus.xml" file; <see langword="null"/>, if the file could not be opened for any
        /// reason.
        /// </returns>
        private static Stream CreateItemStream()
        {
            // In case the file is used by another process (e.g., Instrument is writing to it at the same time) allow for retries.

            // MSDN: http://msdn.microsoft.com/en-us/library/system.io.fileshare.aspx
            // FileShare.None: Declines sharing of the file. Any request to open the file (by this process or another process) will fail until 
            // the file is closed.
            // FileShare.Read: Allows subsequent opening of the file for reading. If this flag is not specified, any request to open the file 
            // for reading (by this process or another process) will fail until the file is closed.
            // FileShare.Write: Allows subsequent opening of the file for writing. If this flag is not specified, any request to open the file 
            // for writing (by this process or another process) will fail until the file is closed.

            for (var readAttempt = 0; MaxReadRetries > readAttempt; readAttempt++)
            {
                try
                {
                    // FileShare.ReadWrite lets this open succeed while the instrument server still
                    // has the file open for writing.
                    return new FileStream(SequenceQueueFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                catch (IOException io)
                {
                    // IO and access errors are treated as a possible temporary lock and retried;
                    // any other exception gives up at once.
                    BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard,
                        string.Format(
                            "[SequenceQueues] {0}, Retry: {1} ({2})", io.Message, readAttempt + 1,
                            MaxReadRetries));
                }
                catch (UnauthorizedAccessException unauthorized)
                {
                    BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard,
                        string.Format(
                            "[SequenceQueues] {0}, Retry: {1} ({2})", unauthorized.Message, readAttempt + 1,
                            MaxReadRetries));
                }
                catch (Exception problem)
                {
                    BootstrapperApplicationExtensionBase.Logger.LogError("[SequenceQueue]", problem);

                    return null;
                }

                // Ten attempts with one second between them, so roughly ten seconds at most before
                // the file is treated as unreadable.
                Thread.Sleep(ReadRetryWait);
            }

            // If every retry fails the result is null, which HasActiveItems reads as no active
            // queues.
            return null;
        }

        /// <summary>
        /// Checks if the sequence queue has items with status "Waiting" or "Running".
        /// </summary>
        /// <returns>
        /// <see langword="True"/> when queue has active items; otherwise <see langword="false"/>.
        /// </returns>
        internal static bool HasActiveItems()
        {
            try
            {
                if (!File.Exists(SequenceQueueFilePath))
                {
                    BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard,
                        string.Format(
                            "[SequenceQueue] Sequence queue status file {0} does not exist", SequenceQueueFilePath));

                    return false;
                }

                using (var stream = CreateItemStream())
                {
                    // A null stream means the file could not be opened; this counts as idle rather
                    // than busy.
                    return null != stream && HasActiveItems(stream);
                }
            }
            catch (Exception problem)
            {
                BootstrapperApplicationExtensionBase.Logger.LogError("[SequenceQueue]", problem);
                // Every failure path counts as no active queues, so an unreadable status file
                // never blocks setup.
                return false;
            }
        }

        /// <summary>
        /// Returns "True" when operation completes successfully and queue has active items; otherwise "False".
        /// </summary>
        private static bool HasActiveItems(Stream stream)
        {
            try
            {
                var xmlDocument = new XmlDocument();

                xmlDocument.Load(stream);

                // An empty document has no root element, and that also counts as no active items.
                return null != xmlDocument.DocumentElement && GetHasActiveItems(xmlDocument.DocumentElement);
            }
            catch (Exception problem)
            {
                BootstrapperApplicationExtensionBase.Logger.LogError("[SequenceQueue]", problem);

                return false;
            }
        }

        /// <summary>
        /// Returns "True" when element has child nodes selected by xPath "RunningQueues[@value > '0']"; otherwise "False".
        /// </summary>
        private static bool GetHasActiveItems(XmlNode element)
        {
            // The XPath compares the value attribute as a number, so for example "2" matches and
            // "0" does not; only direct RunningQueues children of the root are searched.
            var items = element.SelectNodes(ItemXPath);

            return null != items && 0 < items.Count;
        }
    }
}
