// Example of the SDK's import and export: exports a sequence to a cmbx file (refused without the privilege
// ExportChromeleonData), imports the file into another folder, lists the importers of other data systems and
// imports a text file of injections written by another system, against the data vault server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;

namespace Brimerel.Chromeleon.SdkExample
{
    internal static class ImportExportExample
    {
        public static void Run()
        {
            var logon = CmSdk.Logon;
            var roles = logon.AvailableRoles.ToList();
            var factory = CmSdk.GetItemFactory();
            var sequenceUrl = new Uri("chrom://localhost/ChromeleonLocal/Data/Calibration");
            var cmbx = Path.Combine(Path.GetTempPath(), "Calibration.cmbx");
            // File.Delete does not throw when the file is absent. Clearing it first means the size
            // printed after the administrator's export comes from this run's file, not from a
            // leftover.
            File.Delete(cmbx);
            // One LastProgress instance is handed to both exports and to the cmbx import, so the
            // percentage printed after the second export is the last value that export reported.
            var progress = new LastProgress();

            logon.DoSilentLogon("analyst", "analyst", roles.Single(r => r.Name == "Analyst"));
            try
            {
                // Task.Wait wraps the task's failure in an AggregateException. The filter below
                // catches it only when the inner exception is a MissingPrivilegeException, so any
                // other failure still ends the run.
                CmSdk.GetExportEngine().ExportToCmbxAsync(new[] { sequenceUrl }, cmbx, "Calibration", CmbxExportOptions.None, CmbxContainerFormat.V2, progress, CancellationToken.None).Wait();
            }
            catch (AggregateException ex) when (ex.InnerException is MissingPrivilegeException)
            {
                Console.WriteLine("Analyst's export refused: " + ex.InnerException.Message);
            }

            logon.DoSilentLogon("admin", "admin", roles.Single(r => r.Name == "Administrator"));
            // The same export is repeated as Administrator, this time with IncludeAllData instead
            // of None.
            CmSdk.GetExportEngine().ExportToCmbxAsync(new[] { sequenceUrl }, cmbx, "Calibration", CmbxExportOptions.IncludeAllData, CmbxContainerFormat.V2, progress, CancellationToken.None).Wait();
            Console.WriteLine("Exported {0} to {1} ({2} bytes, {3}%)", sequenceUrl, cmbx, new FileInfo(cmbx).Length, progress.Value);

            IDataVault vault;
            factory.TryGetItem(new Uri("chrom://localhost/ChromeleonLocal"), out vault);
            var folder = factory.CreateFolder("Imported");
            // The new folder is added to the vault root with AddOperation.Move, and the cmbx
            // import below then targets its Url.
            vault.Add(folder, AddOperation.Move);
            CmSdk.GetImportEngine().ImportCmbxAsync(folder.Url, new FileInfo(cmbx), false, progress, CancellationToken.None).Wait();
            ISequence imported;
            // The imported sequence is looked up under the new folder with the name it had at
            // export.
            factory.TryGetItem(new Uri(folder.Url + "/Calibration"), out imported);
            Console.WriteLine("Imported {0}: {1}", imported.Url, string.Join(", ", imported.Injections.Select(i => i.Name + " " + i.Status)));

            var importEngine = CmSdk.GetImportEngine();
            foreach (var importer in importEngine.GetSupportedImporters())
            {
                Console.WriteLine("Importer {0}: {1}", importer.Name, string.Join(" ", importer.SupportedExtensions));
            }
            var other = Path.Combine(Path.GetTempPath(), "OtherSystemRun.txt");
            // The file is semicolon separated: a line starting with #, a header row, and three
            // injection rows of types Blank, Calibration and Unknown.
            File.WriteAllLines(other, new[]
            {
                "# Injection list of another data system",
                "Name;Type;Position;Volume;Comment",
                "Blank;Blank;1;10;solvent",
                "Std 1;Calibration;2;10;",
                "Sample A;Unknown;3;5;lot 7"
            });
            // Result blocks until the import ends; result.Infos holds the importer's messages,
            // which are joined with slashes.
            var result = importEngine.ImportNonChromeleonDataAsync(folder.Url, new FileInfo(other), "Other system run").Result;
            Console.WriteLine("Import of {0}: {1}", other, string.Join(" / ", result.Infos));
            ISequence otherRun;
            // The sequence takes its name from the third argument of the import, with the spaces
            // in its URL percent-encoded as %20.
            factory.TryGetItem(new Uri(folder.Url + "/Other%20system%20run"), out otherRun);
            Console.WriteLine("  {0}: {1}", otherRun.Name, string.Join(", ", otherRun.Injections.Select(i => i.Name + " " + i.InjectionType)));

            // Deleting the folder removes the place that holds both imported sequences; the two
            // temporary files go next.
            folder.Delete();
            File.Delete(cmbx);
            File.Delete(other);
            logon.DoLogoff("import and export done");
        }

        /// <summary>Keeps the last progress reported.</summary>
        private class LastProgress : IProgress<double>
        {
            public double Value { get; private set; }

            /// <summary>
            /// Each call overwrites the previous value and no history is kept, so Value is whatever
            /// was reported last.
            /// </summary>
            public void Report(double value)
            {
                Value = value;
            }
        }
    }
}
