/*
 * Tests formula evaluation, rendered template sheets, report export and printing, electronic
 * reports and signature locking on the Calibration sequence. Run creates the temp output folder,
 * logs on through LoggedOn.Run and hands the job the sequence fetched by URL. Two tests reach into
 * the data source manager's own objects. One checks that a cell write was stored, and the other
 * sets a signature status that the SDK side must then report.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Xunit;

namespace Brimerel.Tests.Sdk.Reports
{
    /// <summary>The report jobs on the sequence Calibration of the data stand-in's starting content and its template Summary.</summary>
    [Collection(SdkScopeCollection.Name)]
    public class ReportJobsTests
    {
        /// <summary>
        /// All tests share this fixed folder and overwrite files in it. The export test deletes
        /// each file first, so a stale file cannot pass.
        /// </summary>
        private static readonly string s_Folder = Path.Combine(Path.GetTempPath(), "BrimerelReportTests");

        private static void Run(string user, Action<ISequence> job)
        {
            Directory.CreateDirectory(s_Folder);
            LoggedOn.Run(user, factory => job(LoggedOn.Get<ISequence>(factory, "chrom://localhost/ChromeleonLocal/Data/Calibration")));
        }

        [Fact]
        public void EvaluatesFormulasOnSequenceAndInjection()
        {
            Run("admin", sequence =>
            {
                Assert.Equal("Calibration", sequence.Evaluate("seq.name").StringValue);
                // On the third injection, inj.inj_vol is numeric 5 and formats with its unit as "5
                // µl". Doubled with invariant parsing, it gives 10.
                var volume = sequence.Injections[2].Evaluate("inj.inj_vol");
                Assert.True(volume.IsNumeric);
                Assert.Equal(5.0, volume.NumericValue);
                Assert.Equal("5 µl", volume.ToString());
                Assert.Equal(10.0, sequence.Injections[2].Evaluate("inj.inj_vol * 2", ParserLocalization.Invariant).NumericValue);
                // An unknown variable yields an error result instead of throwing, and only reading
                // its value throws. Reading an injection variable on the sequence throws the same
                // way.
                var unknown = sequence.Injections[0].Evaluate("inj.no_such_variable");
                Assert.True(unknown.IsError);
                Assert.Throws<FormulaEvaluationException>(() => unknown.StringValue);
                Assert.Throws<FormulaEvaluationException>(() => sequence.Evaluate("inj.name").NumericValue);
                var context = CmSdk.GetItemFactory().CreateEvaluationContext();
                Assert.Equal("Sample 1", sequence.Injections[2].Evaluate("inj.name", context).StringValue);
            });
        }

        [Fact]
        public void ReadsSheetsAndCellsOfTheRenderedTemplate()
        {
            Run("admin", sequence =>
            {
                var template = sequence.DefaultReportTemplate;
                // Values are read after rendering the second injection on the default channel.
                // Cells takes row then column, so [4, 2] is B4, whose formula evaluates to 10
                // here.
                template.Render(sequence.Injections[1], sequence.DefaultChannel);
                Assert.Equal(new[] { "Summary", "Peaks" }, template.Sheets.Select(s => s.Name));
                var summary = template.Sheets["Summary"];
                Assert.Equal(5, summary.LastRowIndex);
                Assert.Equal("Caffeine assay", summary.PageSetup.CenterHeader);
                var cell = summary.Cells[4, 2];
                Assert.Equal("B4", cell.Address);
                Assert.Equal("inj.inj_vol", cell.Formula);
                Assert.Equal(FormulaType.ChromeleonFormula, cell.FormulaType);
                Assert.Equal(10.0, cell.Value);
                Assert.Equal("Standard 1", summary.Cells[2, 2].Text);

                // Writing a plain value clears the formula type and reaches the stored report
                // definition at once. The Peaks sheet refuses writes with SdkException.
                summary.Cells[1, 1].Value = "Name";
                Assert.Equal(FormulaType.None, summary.Cells[1, 1].FormulaType);
                var stored = (Dionex.Chromeleon.Data.ReportDefinitionItem)Dionex.Chromeleon.Data.DataSourceManager.Instance.GetItem(new Uri("chrom://localhost/ChromeleonLocal/Data/Calibration/Summary"));
                Assert.Equal("Name", stored.Sheets[0].GetCell(1, 1).Value);
                Assert.Throws<SdkException>(() => template.Sheets["Peaks"].Cells[1, 1].Value = 1);
            });
        }

        [Fact]
        public void ExportsEachFormatTheTemplateOffers()
        {
            Run("admin", sequence =>
            {
                var template = sequence.DefaultReportTemplate;
                // Each tuple pairs an export call with a file name and the text the file must
                // start with. Only the text export passes a sheet selector, which returns Summary.
                var exports = new (Func<string, IExportReportResult> Export, string File, string Start)[]
                {
                    (f => template.ExportToPdf(sequence.Injections, "UV_VIS_1", f, null), "r.pdf", "%PDF-1.4"),
                    (f => template.ExportToExcel(sequence.Injections, "UV_VIS_1", f, null), "r.xls", "<?xml"),
                    (f => template.ExportToText(sequence.Injections, "UV_VIS_1", f, (t, i) => new[] { "Summary" }), "r.txt", "\uFEFF[Blank - Summary]"),
                    (f => template.ExportToGaml(sequence.Injections, "UV_VIS_1", f, null), "r.gaml", "<?xml"),
                    (f => template.ExportToAndi(sequence.Injections, "UV_VIS_1", f, null), "r.cdf", "CDF\u0001"),
                    (f => template.ExportToRaw(sequence.Injections, "UV_VIS_1", f, null), "r.raw", "\uFEFF[Blank - Summary]"),
                    (f => template.ExportToCmbx(sequence.Injections, "UV_VIS_1", f, null), "r.cmbx", "PK"),
                };
                foreach (var export in exports)
                {
                    var file = Path.Combine(s_Folder, export.File);
                    File.Delete(file);
                    var result = export.Export(file);
                    Assert.True(result.Successful, export.File);
                    // Reading as ISO-8859-1 maps each byte to one char. The three chars a UTF-8
                    // byte order mark becomes are turned back into U+FEFF, so the text and raw
                    // starts compare as strings.
                    Assert.StartsWith(export.Start, File.ReadAllText(file, Encoding.GetEncoding("ISO-8859-1")).Replace("ï»¿", "\uFEFF"));
                }

                Assert.Contains("Injection\tStandard 1", File.ReadAllText(Path.Combine(s_Folder, "r.txt")));
                // The overload without a file must also succeed. On failure, its ExportInfo
                // messages are joined into the assertion message.
                var all = template.Export(sequence.Injections, "UV_VIS_1");
                Assert.True(all.Successful, string.Join("; ", all.ExportInfo.Select(i => i.Message)));
            });
        }

        [Fact]
        public void ExportIsRefusedWithoutThePrivilege()
        {
            Run("analyst", sequence =>
            {
                var template = sequence.DefaultReportTemplate;
                // Analyst is refused the text export but may still export a PDF.
                Assert.Throws<MissingPrivilegeException>(() => template.ExportToText(sequence.Injections, "UV_VIS_1", Path.Combine(s_Folder, "refused.txt"), null));
                Assert.True(template.ExportToPdf(sequence.Injections, "UV_VIS_1", Path.Combine(s_Folder, "allowed.pdf"), null).Successful);
            });
        }

        [Fact]
        public void PrintsToAFileAndFailsWithoutOne()
        {
            Run("admin", sequence =>
            {
                var template = sequence.DefaultReportTemplate;
                var file = Path.Combine(s_Folder, "print.ps");
                // Printing two injections to a file yields PostScript that reaches page 4. Without
                // printer settings, printing fails with one error entry rather than an exception.
                var printed = template.Print(sequence.Injections.Take(2), "UV_VIS_1", new PrinterSettings { PrintToFile = true, PrintFileName = file }, null);
                Assert.True(printed.Successful);
                Assert.StartsWith("%!PS", File.ReadAllText(file));
                Assert.Contains("%%Page: 4 4", File.ReadAllText(file));
                var noPrinter = template.Print(sequence.Injections, "UV_VIS_1");
                Assert.False(noPrinter.Successful);
                Assert.Equal(LogLevel.Error, noPrinter.PrintInfo.Single().Level);
            });
        }

        [Fact]
        public void CreatesAndPrintsAnElectronicReport()
        {
            Run("admin", sequence =>
            {
                // The created report becomes the sequence's ElectronicReport and carries its name.
                // Creating it again succeeds and still leaves a single electronic report child.
                var created = sequence.CreateElectronicReport();
                Assert.True(created.Successful);
                Assert.Same(created.ElectronicReport, sequence.ElectronicReport);
                Assert.Equal("Calibration", created.ElectronicReport.Name);
                var file = Path.Combine(s_Folder, "elc.pdf");
                created.ElectronicReport.ExportToPdf(file);
                Assert.Contains("/Count 8", File.ReadAllText(file));
                var ps = Path.Combine(s_Folder, "elc.ps");
                created.ElectronicReport.Print(new PrinterSettings { PrintToFile = true, PrintFileName = ps });
                Assert.True(File.Exists(ps));
                Assert.True(sequence.CreateElectronicReport().Successful);
                Assert.Single(sequence.Children.OfType<IElectronicReport>());
            });
        }

        [Fact]
        public void SignedSequenceRefusesChanges()
        {
            Run("admin", sequence =>
            {
                Assert.Equal(SignatureStatus.Unsigned, sequence.ElectronicSignature.Status);
                var host = (Dionex.Chromeleon.Data.Sequence)Dionex.Chromeleon.Data.DataSourceManager.Instance.GetItem(new Uri("chrom://localhost/ChromeleonLocal/Data/Calibration"));
                ((Dionex.Chromeleon.Data.ElectronicSignature)host.ElectronicSignature).Status = Dionex.Chromeleon.Data.SignatureStatus.Submitted;
                Assert.Equal(SignatureStatus.Submitted, sequence.ElectronicSignature.Status);
                Assert.Throws<DataException>(() => sequence.Name = "Renamed");
                Assert.Throws<DataException>(() => sequence.Delete());
            });
        }
    }
}
