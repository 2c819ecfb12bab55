// The SDK example's reports section: evaluates report formulas on a sequence and an injection, reads a
// report template's sheets and cells, exports the report to PDF and text, prints it to a file and makes an
// electronic report (as admin, on the sequence Calibration of the data stand-in's starting content).
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;

namespace Brimerel.Chromeleon.SdkExample
{
    internal static class ReportsExample
    {
        /// <summary>
        /// Runs as admin inside try/finally, so the logoff happens even when a report step throws.
        /// </summary>
        public static void Run()
        {
            var logon = CmSdk.Logon;
            logon.DoSilentLogon("admin", "admin", logon.AvailableRoles.Single(r => r.Name == "Administrator"));
            try
            {
                ISequence sequence;
                CmSdk.GetItemFactory().TryGetItem(new Uri("chrom://localhost/ChromeleonLocal/Data/Calibration"), out sequence);
                // The injection at index 2 is the one used for the injection formulas, the
                // rendering and the single-injection prints.
                var injection = sequence.Injections[2];
                Console.WriteLine("Reports of {0}:", sequence.Name);
                // Formulas are plain strings. The second one calls a function with a quoted
                // argument, whose quotes are escaped here as \".
                foreach (var formula in new[] { "seq.name", "seq.num_injections(\"Unknown\")" })
                {
                    Console.WriteLine("  {0} = {1}", formula, sequence.Evaluate(formula));
                }

                foreach (var formula in new[] { "inj.name", "inj.inj_vol", "inj.inj_vol * 2", "seq.directory" })
                {
                    // Each result is printed together with its IsNumeric flag, so text results and
                    // numeric results can be told apart.
                    var value = injection.Evaluate(formula);
                    Console.WriteLine("  {0}: {1} = {2} (numeric: {3})", injection.Name, formula, value, value.IsNumeric);
                }

                try
                {
                    // An unknown variable is expected to raise a FormulaEvaluationException, whose
                    // message is printed.
                    Console.WriteLine(injection.Evaluate("inj.no_such_variable").StringValue);
                }
                catch (FormulaEvaluationException ex)
                {
                    Console.WriteLine("  unknown formula: " + ex.Message);
                }

                var template = sequence.DefaultReportTemplate;
                // The template is rendered for this injection and the default channel before its
                // sheets are read, so the cells printed below are read after rendering.
                template.Render(injection, sequence.DefaultChannel);
                foreach (var sheet in template.Sheets)
                {
                    Console.WriteLine("  sheet {0} (protected: {1}), header \"{2}\", {3} x {4} cells", sheet.Name, sheet.IsProtected, sheet.PageSetup.CenterHeader, sheet.LastRowIndex, sheet.LastColumnIndex);
                    // Prints rows 1 up to and including LastRowIndex, from column 2 only.
                    for (int row = 1; row <= sheet.LastRowIndex; row++)
                    {
                        var cell = sheet.Cells[row, 2];
                        Console.WriteLine("    {0}: {1} = {2} ({3} {4})", cell.Address, cell.Formula, cell.Text, cell.FormulaType, cell.ValueType);
                    }
                }

                var folder = Path.Combine(Path.GetTempPath(), "SdkExampleReports");
                // CreateDirectory does nothing when the folder already exists, so repeated runs
                // write into the same folder.
                Directory.CreateDirectory(folder);
                var pdf = template.ExportToPdf(sequence.Injections, sequence.DefaultChannel, Path.Combine(folder, "Calibration.pdf"), null);
                // The PDF export passes null as its last argument; the text export passes a
                // callback that returns Summary for any template and injection.
                var text = template.ExportToText(sequence.Injections, sequence.DefaultChannel, Path.Combine(folder, "Calibration.txt"), (t, i) => new[] { "Summary" });
                Console.WriteLine("  exported: PDF {0}, text {1}: {2}", pdf.Successful, text.Successful, string.Join("; ", pdf.ExportInfo.Concat(text.ExportInfo).Select(i => i.Message)));

                // With PrintToFile set, the output goes to the file named in PrintFileName instead
                // of to a printer.
                var printer = new PrinterSettings { PrintToFile = true, PrintFileName = Path.Combine(folder, "Calibration.ps") };
                var print = template.Print(new[] { injection }, sequence.DefaultChannel, printer, null);
                Console.WriteLine("  printed: {0}: {1}", print.Successful, string.Join("; ", print.PrintInfo.Select(i => i.Message)));
                // This overload takes no PrinterSettings; its outcome and messages are printed the
                // same way as above.
                var noPrinter = template.Print(new[] { injection }, sequence.DefaultChannel);
                Console.WriteLine("  printed to the template's printer: {0}: {1}", noPrinter.Successful, string.Join("; ", noPrinter.PrintInfo.Select(i => i.Message)));

                var created = sequence.CreateElectronicReport();
                Console.WriteLine("  electronic report: {0} {1}, signature {2}", created.Successful, created.ElectronicReport.Name, sequence.ElectronicSignature.Status);
                created.ElectronicReport.ExportToPdf(Path.Combine(folder, "Calibration-ELC.pdf"));
                // Lists the file names in the report folder, sorted by name, including any files
                // left from earlier runs.
                Console.WriteLine("  files: " + string.Join(", ", Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f)));
            }
            finally
            {
                logon.DoLogoff("reports section done");
            }
        }
    }
}
