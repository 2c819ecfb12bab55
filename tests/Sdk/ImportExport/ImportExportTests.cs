/*
 * Checks the SDK's import and export engines. The tests export a sequence to a cmbx file, import
 * such a file into a folder with or without overwriting, and stop at once on an already cancelled
 * token. They also list the importer add-ins and import tab-separated text from another system.
 * Each test uses a fixed file name in the temp folder and deletes it first, so a file left by an
 * earlier run cannot satisfy a check, and deletes it again at the end. The work runs inside Run
 * calls that take a user name, with "analyst" showing the export refusal.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Xunit;
using static Brimerel.Tests.Sdk.LoggedOn;

namespace Brimerel.Tests.Sdk.ImportExport
{
    /// <summary>The import and export jobs over the data stand-in's starting content, read afresh for each run.</summary>
    [Collection(SdkScopeCollection.Name)]
    public class ImportExportTests
    {
        /// <summary>
        /// URL of the sample sequence that these tests export, read back and change.
        /// </summary>
        private static readonly Uri s_Calibration = new Uri("chrom://localhost/ChromeleonLocal/Data/Calibration");

        private static void Export(Uri item, string file)
        {
            // Wait blocks until the export ends and wraps any failure in AggregateException, which
            // the privilege test unwraps.
            CmSdk.GetExportEngine().ExportToCmbxAsync(new[] { item }, file, "test", CmbxExportOptions.None, CmbxContainerFormat.V1, new Progress<double>(), CancellationToken.None).Wait();
        }

        [Fact]
        public void ExportsToCmbxOnlyWithTheExportPrivilege()
        {
            var file = Path.Combine(Path.GetTempPath(), "export-test.cmbx");
            File.Delete(file);
            Run("analyst", factory =>
            {
                var refused = Assert.Throws<AggregateException>(() => Export(s_Calibration, file));
                Assert.IsType<MissingPrivilegeException>(refused.InnerException);
                // A refused export leaves no file behind.
                Assert.False(File.Exists(file));
            });
            Run("admin", factory => Export(s_Calibration, file));
            // This test checks only that the admin export wrote a non-empty file. Its content is
            // checked by the import test.
            Assert.True(new FileInfo(file).Length > 0);
            File.Delete(file);
        }

        [Fact]
        public void ImportsACmbxFileIntoAnotherFolder()
        {
            var file = Path.Combine(Path.GetTempPath(), "import-test.cmbx");
            File.Delete(file);
            Run("admin", factory =>
            {
                var sequence = Get<ISequence>(factory, s_Calibration.ToString());
                sequence.CustomFields.Add("Batch", "Batch", CmSdk.GetTypeFactory().CreateStringType(20, string.Empty), "B-9");
                // The custom field is added before export, so finding B-9 after import shows that
                // custom fields are carried in the file.
                Export(s_Calibration, file);
            });
            // A fresh data vault server: what is imported comes from the file.
            Run("admin", factory =>
            {
                var methods = Get<IFolder>(factory, "chrom://localhost/ChromeleonLocal/Methods");
                CmSdk.GetImportEngine().ImportCmbxAsync(methods.Url, new FileInfo(file), false, new Progress<double>(), CancellationToken.None).Wait();
                var imported = Get<ISequence>(factory, "chrom://localhost/ChromeleonLocal/Methods/Calibration");
                Assert.Equal("Caffeine calibration", imported.Description);
                Assert.Equal("B-9", ((IStringCustomField)imported.CustomFields["Batch"]).Value);
                Assert.Equal(new[] { "Blank", "Standard 1", "Sample 1", "Sample 2" }, imported.Injections.Select(i => i.Name));
                Assert.Equal(InjectionType.Blank, imported.Injections[0].InjectionType);
                Assert.Equal("RA4", imported.Injections[3].Position.Value);
                var standard = imported.Injections[1];
                Assert.Equal(new[] { "UV_VIS_1", "UV_VIS_2" }, standard.Signals.Select(s => s.Name));
                // The imported signal must have as many data points as the same injection at its
                // original URL. The space in that URL is escaped as %20.
                Assert.Equal(Get<IInjection>(factory, s_Calibration + "/Standard%201").Signals[0].DataPoints.Count, standard.Signals[0].DataPoints.Count);
                Assert.Empty(standard.SpectralFields);
            });
            File.Delete(file);
        }

        [Fact]
        public void ImportSkipsOrOverwritesExistingItems()
        {
            var file = Path.Combine(Path.GetTempPath(), "overwrite-test.cmbx");
            File.Delete(file);
            Run("admin", factory =>
            {
                Export(s_Calibration, file);
                var sequence = Get<ISequence>(factory, s_Calibration.ToString());
                sequence.Description = "Changed";
                var data = new Uri("chrom://localhost/ChromeleonLocal/Data");
                // With false, the existing Calibration is skipped and keeps "Changed". With true,
                // the file's copy replaces it and restores the original description.
                CmSdk.GetImportEngine().ImportCmbxAsync(data, new FileInfo(file), false, new Progress<double>(), CancellationToken.None).Wait();
                Assert.Equal("Changed", Get<ISequence>(factory, s_Calibration.ToString()).Description);
                CmSdk.GetImportEngine().ImportCmbxAsync(data, new FileInfo(file), true, new Progress<double>(), CancellationToken.None).Wait();
                Assert.Equal("Caffeine calibration", Get<ISequence>(factory, s_Calibration.ToString()).Description);
            });
            File.Delete(file);
        }

        [Fact]
        public void AnAlreadyCancelledTokenEndsExportAndImportAtOnce()
        {
            var file = Path.Combine(Path.GetTempPath(), "cancelled-test.cmbx");
            File.Delete(file);
            Run("admin", factory =>
            {
                // A token created already cancelled. Wait throws if the task faults or is
                // cancelled, so each true result means the call completed normally within 30
                // seconds. Even so, the export wrote no file and the import overwrote nothing.
                var cancelled = new CancellationToken(true);
                Assert.True(CmSdk.GetExportEngine().ExportToCmbxAsync(new[] { s_Calibration }, file, "test", CmbxExportOptions.None, CmbxContainerFormat.V1, new Progress<double>(), cancelled).Wait(TimeSpan.FromSeconds(30)));
                Assert.False(File.Exists(file));
                Export(s_Calibration, file);
                var sequence = Get<ISequence>(factory, s_Calibration.ToString());
                sequence.Description = "Changed";
                Assert.True(CmSdk.GetImportEngine().ImportCmbxAsync(new Uri("chrom://localhost/ChromeleonLocal/Data"), new FileInfo(file), true, new Progress<double>(), cancelled).Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal("Changed", Get<ISequence>(factory, s_Calibration.ToString()).Description);
            });
            File.Delete(file);
        }

        [Fact]
        public void ListsTheImporterAddIns()
        {
            Run("analyst", factory =>
            {
                // Exactly one importer is registered.
                var importer = Assert.Single(CmSdk.GetImportEngine().GetSupportedImporters());
                Assert.Equal("Text injection list", importer.Name);
                Assert.Contains(".txt", importer.SupportedExtensions);
            });
        }

        [Fact]
        public void ImportsDataOfAnotherSystem()
        {
            var file = Path.Combine(Path.GetTempPath(), "other-system.txt");
            // Tab-separated rows with a Name, Type and Volume header. The second row's type,
            // Solvent, arrives as InjectionType.Unknown, and the import reports one warning and no
            // errors.
            File.WriteAllLines(file, new[] { "Name\tType\tVolume", "Blank\tBlank\t10", "Sample\tSolvent\t2.5" });
            Run("admin", factory =>
            {
                // Result waits for the import. The last argument becomes the name of the new
                // sequence under Data.
                var result = CmSdk.GetImportEngine().ImportNonChromeleonDataAsync(new Uri("chrom://localhost/ChromeleonLocal/Data"), new FileInfo(file), "Other").Result;
                Assert.Empty(result.Errors);
                Assert.Single(result.Warnings);
                var sequence = Get<ISequence>(factory, "chrom://localhost/ChromeleonLocal/Data/Other");
                Assert.Equal(new[] { InjectionType.Blank, InjectionType.Unknown }, sequence.Injections.Select(i => i.InjectionType).ToArray());
                Assert.Equal(2.5, sequence.Injections[1].InjectionVolume.Value);
            });
            File.Delete(file);
        }

        [Fact]
        public void AFailedImportEndsWithItsError()
        {
            var file = Path.Combine(Path.GetTempPath(), "no-names.txt");
            File.WriteAllLines(file, new[] { "Type\tVolume", "Blank\t10" });
            Run("admin", factory =>
            {
                var import = CmSdk.GetImportEngine().ImportNonChromeleonDataAsync(new Uri("chrom://localhost/ChromeleonLocal/Data"), new FileInfo(file), "NoNames");
                // Without a Name column the task does not fault, since Wait would throw if it did.
                // It completes within the time limit and reports the problem as its single error.
                Assert.True(import.Wait(TimeSpan.FromSeconds(30)));
                Assert.Contains("no Name column", Assert.Single(import.Result.Errors));
            });
            File.Delete(file);
        }
    }
}
