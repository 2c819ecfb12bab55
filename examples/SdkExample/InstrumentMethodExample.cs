// Example of the SDK's instrument methods: creates a method for an instrument of the instrument server
// stand-in, reads and edits its script (steps, parameters, expressions and their validation), writes the
// method and its text report to files, and keeps plug-in data in it.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;

namespace Brimerel.Chromeleon.SdkExample
{
    internal static class InstrumentMethodExample
    {
        public static void Run()
        {
            var logon = CmSdk.Logon;
            logon.DoSilentLogon("admin", "admin", logon.AvailableRoles.Single(r => r.Name == "Administrator"));
            IInstrument instrument;
            CmSdk.GetInstrumentAccess().TryFindInstrument(new Uri("ci://localhost/HPLC1"), out instrument);
            // Wait blocks until the connection task ends, before any method is built for the
            // instrument.
            instrument.ConnectAsync().Wait();

            var factory = CmSdk.GetItemFactory();
            var method = factory.CreateInstrumentMethod("Gradient", instrument, ScriptType.SeparationMethod);
            method.Description = "Flow step and purge";
            Console.WriteLine("Instrument method {0} for {1} on {2} ({3})", method.Name, method.Instrument, method.Server, method.InstrumentUri);

            var script = method.Script;
            var steps = script.ElementFactory;
            // GetOrInsertStage creates the InstrumentSetup stage if it is missing. Indexing
            // TimeSteps[0] directly relies on that stage already having a first time step.
            script.Stages.GetOrInsertStage(SeparationMethodStage.InstrumentSetup).TimeSteps[0].Steps.Add(steps.CreateStep("Pump.Flow", "1.5"));
            var run = script.Stages.GetOrInsertStage(SeparationMethodStage.Run);
            // GetOrInsertTimeStep returns the time step at the given time and creates it when
            // needed, so the steps at 0, 5 and 10 minutes land in three time steps.
            run.TimeSteps.GetOrInsertTimeStep(MethodTime.FromMinutes(0)).Steps.Add(steps.CreateStep("UV.UV_VIS_1.AcquisitionOn"));
            var purgeTime = run.TimeSteps.GetOrInsertTimeStep(MethodTime.FromMinutes(5));
            // Purge and lamp-off share the 5-minute time step in the order they are added, so the
            // lamp-off step comes last.
            purgeTime.Steps.Add(steps.CreateStep("Pump.Purge", "3"));
            purgeTime.Steps.Add(steps.CreateStep("UV.LampOff"));
            run.TimeSteps.GetOrInsertTimeStep(MethodTime.FromMinutes(10)).Steps.Add(steps.CreateStep("UV.UV_VIS_1.AcquisitionOff"));
            PrintScript(script);

            // Last() is the UV.LampOff step. After its removal the 5-minute time step holds one
            // step, so the count printed is 1.
            purgeTime.Steps.Last().Remove();
            Console.WriteLine("Removed UV.LampOff: {0} steps at {1}", purgeTime.Steps.Count, purgeTime.Time);

            // Single() requires the Pump.Flow setup step to have exactly one parameter, the one
            // created with 1.5, and throws otherwise.
            var flow = script.Stages[SeparationMethodStage.InstrumentSetup].TimeSteps[0].Steps[0].Parameters.Single().Expression;
            // TrySet reports through an IValidationResult whether the text was accepted, and
            // Describe turns that into "valid" or "refused: " followed by the message.
            Console.WriteLine("Pump.Flow = 25: {0}", Describe(flow.TrySet("25", ExpressionParseOptions.None)));
            // ValueAsDouble is read only after the second TrySet, so it shows the value that
            // stands once 2.5 has been tried.
            Console.WriteLine("Pump.Flow = 2.5: {0}, now {1}", Describe(flow.TrySet("2.5", ExpressionParseOptions.None)), flow.ValueAsDouble);
            var purge = purgeTime.Steps[0].Parameters["Flow"].Expression;
            // The escaped quotes make the expression text the string literal "fast" rather than a
            // bare word.
            Console.WriteLine("Pump.Purge Flow = \"fast\": {0}", Describe(purge.TrySet("\"fast\"", ExpressionParseOptions.None)));

            var blockId = new PlugInDataBlockId("Pump", "Pump", "Gradient");
            // SetData stores the UTF-8 bytes of the text under the three-part id. The text "0.0
            // 5%; 10.0 95%" has 16 ASCII characters, so the loop reports 16 bytes for this block.
            method.PlugInData.SetData(blockId, Encoding.UTF8.GetBytes("0.0 5%; 10.0 95%"));
            foreach (var block in method.PlugInData)
            {
                Console.WriteLine("Plug-in data {0}: {1} bytes, {2}", block.Id, block.BinaryData.Length, block.FormattedData.FormattedXmlData);
            }

            var folder = Path.Combine(Path.GetTempPath(), "SdkExample");
            Directory.CreateDirectory(folder);
            var methodFile = Path.Combine(folder, "Gradient.xml");
            // The using disposes the XmlWriter before the file's length is read, so the printed
            // size covers everything written. The report writer below is closed the same way
            // before the file is read back.
            using (var writer = XmlWriter.Create(methodFile, new XmlWriterSettings { Indent = true }))
            {
                method.WriteTo(writer);
            }
            var reportFile = Path.Combine(folder, "Gradient.txt");
            using (var writer = File.CreateText(reportFile))
            {
                method.WriteTextReportTo(writer, new TextReportSettings(), new InstrumentMethodTextReportSettings());
            }
            Console.WriteLine("Written: {0} ({1} bytes), {2}:", methodFile, new FileInfo(methodFile).Length, reportFile);
            Console.Write(File.ReadAllText(reportFile));

            IFolder methods;
            factory.TryGetItem(new Uri("chrom://localhost/ChromeleonLocal/Methods"), out methods);
            // After the move into the Methods folder, method.Url is used to fetch the method back.
            // The later run and the analyst's edit work on this stored copy.
            methods.Add(method, AddOperation.Move);
            IInstrumentMethod stored;
            factory.TryGetItem(method.Url, out stored);
            Console.WriteLine("Stored as {0}: {1} stages", stored.Url, stored.Script.Stages.Count());

            // An online-control method checked and run on the instrument (under control); a separation method is not run.
            var prime = factory.CreateInstrumentMethod("Prime", instrument, ScriptType.OnlineControl);
            prime.Script.Stages.GetOrInsertStage(OnlineControlStage.ImmediateCommands).TimeSteps[0].Steps.Add(prime.Script.ElementFactory.CreateStep("Pump.Flow", "0.8"));
            // CheckMethod with SemanticCheck returns ready-check results, which Describe prints as
            // "done" when the list is empty.
            Console.WriteLine("Check Prime: {0}", Describe(instrument.CheckMethod(prime, MethodCheckOption.SemanticCheck)));
            // This first run comes before TakeControl and the second comes after it, so the two
            // lines show the result without and with control.
            Console.WriteLine("Run Prime without control: {0}", Describe(instrument.ExecuteMethod(prime, false)));
            instrument.TakeControl();
            Console.WriteLine("Run Prime: {0}", Describe(instrument.ExecuteMethod(prime, false)));
            string primed;
            // Pump.Flow is read back after Prime has run, so the printed value shows what the
            // method's 0.8 step left on the instrument.
            instrument.TryGetPropertyValue("Pump.Flow", PropertyValueFormatOption.None, out primed);
            Console.WriteLine("Pump.Flow = {0}; run Gradient: {1}", primed, Describe(instrument.ExecuteMethod(stored, false)));
            instrument.ReleaseControl();

            // The step removal is tried while logged on as Analyst. Only MissingPrivilegeException
            // is caught, so any other exception ends the run.
            logon.DoSilentLogon("analyst", "analyst", logon.AvailableRoles.Single(r => r.Name == "Analyst"));
            try
            {
                stored.Script.Stages[SeparationMethodStage.Run].TimeSteps[0].Steps[0].Remove();
            }
            catch (MissingPrivilegeException ex)
            {
                Console.WriteLine("Edit as analyst refused: " + ex.Message);
            }
            logon.DoLogoff("instrument method section done");
        }

        private static string Describe(IValidationResult result)
        {
            return result.IsValid ? "valid" : "refused: " + result.ErrorMessage;
        }

        /// <summary>
        /// An empty list of items means success and prints "done"; otherwise each item is shown as
        /// its level and message, joined by "; ".
        /// </summary>
        private static string Describe(IReadyCheckResults results)
        {
            var items = results.Items.ToList();
            return items.Count == 0 ? "done" : string.Join("; ", items.Select(i => i.Level + " " + i.Message));
        }

        private static void PrintScript(IScript script)
        {
            Console.WriteLine("Script ({0}):", script.ScriptType);
            foreach (var stage in script.Stages)
            {
                // A stage's Duration is printed only for time-table sections.
                Console.WriteLine("  Stage {0}{1}", stage.Name, stage.IsTimeTableSection ? " (time table, " + stage.Duration + ")" : string.Empty);
                foreach (var timeStep in stage.TimeSteps)
                {
                    Console.WriteLine("    {0}", timeStep.Time);
                    foreach (var step in timeStep.Steps)
                    {
                        Console.WriteLine("      {0} ({1})", step.DisplayName, step.StepType);
                    }
                }
            }
        }
    }
}
