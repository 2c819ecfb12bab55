/*
 * Tests creating, storing, editing, validating, writing and reporting an instrument method, and
 * its plug-in data blocks. Each test hands a lambda to Run, which resets the data source and opens
 * a fresh SDK scope. Run then logs on as admin and builds a method named Gradient for the
 * connected HPLC1, with a Flow step at time 0 and a Purge step at 5 minutes. It always logs off
 * afterwards. Lines flattens the script into "stage time step" strings, so a whole script compares
 * as one array.
 */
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
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Xunit;

namespace Brimerel.Tests.Sdk.InstrumentMethod
{
    /// <summary>Instrument methods for HPLC1 of the instrument stand-in, stored in the data stand-in's vault (read afresh for each test).</summary>
    [Collection(SdkScopeCollection.Name)]
    public class InstrumentMethodTests
    {
        private static void Run(Action<IItemFactory, IInstrumentMethod> job)
        {
            // The reset comes before the scope opens, so items an earlier test moved or copied
            // into folders do not carry over into this one.
            Dionex.Chromeleon.Data.DataSourceManager.Reset();
            using (new CmSdkScope())
            {
                LogOn("admin");
                try
                {
                    var factory = CmSdk.GetItemFactory();
                    var method = factory.CreateInstrumentMethod("Gradient", Instrument("HPLC1"), ScriptType.SeparationMethod);
                    var run = method.Script.Stages.GetOrInsertStage(SeparationMethodStage.Run);
                    // TimeSteps[0] is indexed directly, so the Run stage from GetOrInsertStage
                    // must already hold a time-zero step. The 5-minute step is created on demand
                    // by GetOrInsertTimeStep.
                    run.TimeSteps[0].Steps.Add(method.Script.ElementFactory.CreateStep("Pump.Flow", "1.5"));
                    run.TimeSteps.GetOrInsertTimeStep(MethodTime.FromMinutes(5)).Steps.Add(method.Script.ElementFactory.CreateStep("Pump.Purge", "3"));
                    job(factory, method);
                }
                finally
                {
                    // Logoff sits in finally, so a failed assertion inside job still ends the
                    // session before the scope is disposed.
                    CmSdk.Logon.DoLogoff();
                }
            }
        }

        private static void LogOn(string user)
        {
            var logon = CmSdk.Logon;
            // Admin gets the Administrator role and every other user name gets Analyst. The
            // password equals the user name, and Single throws unless exactly one role has that
            // name.
            logon.DoSilentLogon(user, user, logon.AvailableRoles.Single(r => r.Name == (user == "admin" ? "Administrator" : "Analyst")));
        }

        private static IInstrument Instrument(string name)
        {
            // Single fails the test unless localhost lists exactly one instrument of that name.
            // Wait blocks until connecting finishes, so callers receive a connected instrument.
            var instrument = CmSdk.GetInstrumentAccess().FindServer("localhost").Instruments.Single(i => i.Name == name);
            instrument.ConnectAsync().Wait();
            return instrument;
        }

        private static string[] Lines(IScript script)
        {
            // The time renders through its string form, so the 5-minute step reads "Run 5
            // Pump.Purge Flow=3". An assignment reads "Pump.Flow = 1.5".
            return script.Stages.SelectMany(stage => stage.TimeSteps.SelectMany(timeStep => timeStep.Steps
                .Select(step => stage.Name + " " + timeStep.Time + " " + step.DisplayName))).ToArray();
        }

        [Fact]
        public void CreatesAnInstrumentMethodForAConnectedInstrumentOnly()
        {
            Run((factory, method) =>
            {
                Assert.Equal(new[] { "HPLC1", "localhost" }, new[] { method.Instrument, method.Server });
                Assert.Equal(new Uri("ci://localhost/HPLC1"), method.InstrumentUri);
                var folder = factory.CreateFolder("Methods 2");
                IFolder data;
                Assert.True(factory.TryGetItem(new Uri("chrom://localhost/ChromeleonLocal/Data"), out data));
                data.Add(folder, AddOperation.Move);
                folder.Add(method, AddOperation.Move);
                IInstrumentMethod found;
                // After two moves, the lookup by Url must return the very same method object.
                Assert.True(factory.TryGetItem(method.Url, out found));
                Assert.Same(method, found);
                // IC2 goes through the same connecting helper, yet creating an online-control
                // method for it must throw SdkException.
                Assert.Throws<SdkException>(() => factory.CreateInstrumentMethod("None", Instrument("IC2"), ScriptType.OnlineControl));
            });
        }

        [Fact]
        public void ReadsTheScriptTreeOfAStoredMethod()
        {
            Run((factory, method) =>
            {
                IFolder methods;
                factory.TryGetItem(new Uri("chrom://localhost/ChromeleonLocal/Methods"), out methods);
                // CopyCurrentVersion stores a copy in Methods, found by appending the name
                // Gradient to the folder Url. The copy must carry its own script object.
                methods.Add(method, AddOperation.CopyCurrentVersion);
                IInstrumentMethod copy;
                Assert.True(factory.TryGetItem(new Uri(methods.Url + "/Gradient"), out copy));
                Assert.NotSame(method.Script, copy.Script);
                Assert.Equal(new[] { "Run 0 Pump.Flow = 1.5", "Run 5 Pump.Purge Flow=3" }, Lines(copy.Script));
                // TimeSteps[1] is the 5-minute step, so this is the Purge command, whose single
                // parameter is Flow.
                var purge = copy.Script.Stages[SeparationMethodStage.Run].TimeSteps[1].Steps[0];
                Assert.Equal(StepType.CommandStep, purge.StepType);
                Assert.Equal("Flow", purge.Parameters.Single().Parameter.Name);
            });
        }

        [Fact]
        public void EditsStepsOnlyWithModifyInstrumentMethodScript()
        {
            Run((factory, method) =>
            {
                var timeStep = method.Script.Stages[SeparationMethodStage.Run].TimeSteps[1];
                timeStep.Steps.Add(method.Script.ElementFactory.CreateStep("UV.LampOff"));
                // Adding LampOff and then removing index 0 replaces Purge, which leaves two lines.
                // An unknown symbol fails in CreateStep before anything is added.
                timeStep.Steps[0].Remove();
                Assert.Equal(new[] { "Run 0 Pump.Flow = 1.5", "Run 5 UV.LampOff" }, Lines(method.Script));
                Assert.Throws<ArgumentException>(() => method.Script.ElementFactory.CreateStep("Pump.Nothing"));

                // Switching to analyst keeps the same objects, but both edits must throw
                // MissingPrivilegeException and leave the script at two lines.
                LogOn("analyst");
                Assert.Throws<MissingPrivilegeException>(() => timeStep.Steps[0].Remove());
                Assert.Throws<MissingPrivilegeException>(() => timeStep.Steps.Add(method.Script.ElementFactory.CreateStep("UV.LampOn")));
                Assert.Equal(2, Lines(method.Script).Length);
            });
        }

        [Fact]
        public void ValidatesExpressionsAgainstTheSymbols()
        {
            Run((factory, method) =>
            {
                var flow = method.Script.Stages[SeparationMethodStage.Run].TimeSteps[0].Steps[0].Parameters.Single().Expression;
                // TrySet reports failure in its result instead of throwing. Neither 25 (out of
                // range) nor a quoted string changes the stored 1.5, and only 2.5 replaces it.
                var outOfRange = flow.TrySet("25", ExpressionParseOptions.None);
                Assert.False(outOfRange.IsValid);
                Assert.Contains("out of range", outOfRange.ErrorMessage);
                Assert.False(flow.TrySet("\"fast\"", ExpressionParseOptions.None).IsValid);
                Assert.Equal(1.5, flow.ValueAsDouble);
                Assert.True(flow.TrySet("2.5", ExpressionParseOptions.None).IsValid);
                Assert.Equal(2.5, flow.ValueAsDouble);
            });
        }

        [Fact]
        public void WritesTheMethodAndItsTextReport()
        {
            Run((factory, method) =>
            {
                var xml = new StringBuilder();
                using (var writer = XmlWriter.Create(xml))
                {
                    // Disposing the writer flushes it before the builder is read.
                    method.WriteTo(writer);
                }
                var document = new XmlDocument();
                document.LoadXml(xml.ToString());
                Assert.Equal("InstrumentMethod", document.DocumentElement.Name);
                Assert.Contains("Pump.Purge Flow=3", document.DocumentElement["Method"].InnerText);

                var report = new StringWriter();
                // Limiting Components to Script includes the Flow step but leaves out the
                // Overview. Null general settings throw ArgumentNullException.
                method.WriteTextReportTo(report, new TextReportSettings(), new InstrumentMethodTextReportSettings { Components = InstrumentMethodReportComponents.Script });
                Assert.Contains("Pump.Flow = 1.5", report.ToString());
                Assert.DoesNotContain("Overview", report.ToString());
                Assert.Throws<ArgumentNullException>(() => method.WriteTextReportTo(report, null, new InstrumentMethodTextReportSettings()));
            });
        }

        [Fact]
        public void KeepsPlugInDataBlocks()
        {
            Run((factory, method) =>
            {
                var id = new PlugInDataBlockId("Pump", "Pump", "Gradient");
                // The lookup uses a freshly built id, so ids match by their parts. The bytes come
                // back unchanged, and RemoveData returns true and empties the collection.
                method.PlugInData.SetData(id, Encoding.UTF8.GetBytes("0.0 5%"));
                var block = method.PlugInData.FindData(new PlugInDataBlockId("Pump", "Pump", "Gradient"));
                Assert.Equal("0.0 5%", Encoding.UTF8.GetString(block.BinaryData));
                Assert.Contains("<Text>0.0 5%</Text>", block.FormattedData.FormattedXmlData);
                Assert.True(method.PlugInData.RemoveData(id));
                Assert.Empty(method.PlugInData);
            });
        }
    }
}
