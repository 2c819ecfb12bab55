/*
 * Drives the SDK's instrument API against the local server: listing, connecting, taking control,
 * browsing symbols, changing properties, running commands, ready checks, instrument methods, the
 * sequence queue, sampler data and the online audit trail. Each test opens a CmSdkScope and
 * reaches instruments through CmSdk.GetInstrumentAccess. Connect finds an instrument by name on
 * localhost and blocks on ConnectAsync. Controlled wraps an action in TakeControl and
 * ReleaseControl, so control is handed back even when an assertion throws. Instrument values such
 * as pump flow and motor carry over from test to test, so each test sets them before it checks
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Xunit;
using IInstrument = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IInstrument;
using AuditLevel = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.AuditLevel;
using AuditTrailMessageCategory = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.AuditTrailMessageCategory;

namespace Brimerel.Tests.Sdk.Instruments
{
    /// <summary>The instruments of the server stand-in (Instruments.xml) live for the whole run; each test sets what it relies on.</summary>
    [Collection(SdkScopeCollection.Name)]
    public class InstrumentTests
    {
        /// <summary>
        /// Single throws unless exactly one instrument has the name. A failed connection does not
        /// throw here; it shows up as Progress.Failed with an Error text, as IC2 does below.
        /// </summary>
        private static IInstrument Connect(string name = "HPLC1")
        {
            var instrument = CmSdk.GetInstrumentAccess().FindServer("localhost").Instruments.Single(i => i.Name == name);
            instrument.ConnectAsync().Wait();
            return instrument;
        }

        private static void Controlled(Action<IInstrument> action)
        {
            var instrument = Connect();
            // Called before the try, so if taking control throws, no release is attempted.
            instrument.TakeControl();
            try
            {
                action(instrument);
            }
            finally
            {
                // Releasing lets the next test take control of the same shared instrument; a
                // second release without control throws InstrumentException, as the control test
                // shows.
                instrument.ReleaseControl();
            }
        }

        /// <summary>
        /// True when any result item has the given level; used for the results of property changes,
        /// commands and methods.
        /// </summary>
        private static bool Has(IReadyCheckResults results, AuditLevel level) => results.Items.Any(item => item.Level == level);

        [Fact]
        public void ListsServersAndInstruments()
        {
            using (new CmSdkScope())
            {
                var access = CmSdk.GetInstrumentAccess();
                Assert.Equal(AccessStatus.Initialized, access.Status);
                Assert.Equal(new[] { "localhost" }, access.Servers.Select(s => s.Name));
                Assert.Equal(new[] { "HPLC1", "IC2" }, access.Instruments.Select(i => i.Name));
                IInstrument found;
                Assert.True(access.TryFindInstrument(new Uri("ci://localhost/HPLC1"), out found));
                Assert.Same(access.Instruments.First(), found);
                // An unknown server name throws instead of returning null.
                Assert.Throws<ArgumentException>(() => access.FindServer("elsewhere"));
            }
        }

        [Fact]
        public void ConnectsTakesAndReleasesControl()
        {
            using (new CmSdkScope())
            {
                var unavailable = Connect("IC2");
                Assert.Equal(Progress.Failed, unavailable.Connection);
                Assert.NotEmpty(unavailable.Error);

                var instrument = Connect();
                Assert.Equal(Progress.Completed, instrument.Connection);
                instrument.TakeControl();
                Assert.True(instrument.Controlled);
                // The owner of control is the current operating system user.
                Assert.Equal(Environment.UserName, instrument.UserWithControl);
                instrument.ReleaseControl();
                Assert.False(instrument.Controlled);
                Assert.Throws<InstrumentException>(() => instrument.ReleaseControl());
            }

            // A wrapper made for an instrument that is already connected starts with its connection.
            using (new CmSdkScope())
            {
                // The new scope's wrapper reports Completed without any Connect call, because
                // HPLC1 is still connected from the scope above.
                Assert.Equal(Progress.Completed, CmSdk.GetInstrumentAccess().Instruments.Single(i => i.Name == "HPLC1").Connection);
            }

            // The host changes an instrument while no scope is open: the lists of the closed scopes stay as they are.
            var host = (Dionex.Chromeleon.Instruments.Client.Instrument)Dionex.Chromeleon.Instruments.Client.InstrumentClient.Servers.Single().Instruments.Single(i => i.Name == "HPLC1");
            // No assertion follows; the test fails only if these host-side changes throw through
            // the lists of the closed scopes.
            host.TakeControl();
            host.ReleaseControl();
        }

        [Fact]
        public void BrowsesSymbolsAndReadsValues()
        {
            using (new CmSdkScope())
            {
                var instrument = Connect();
                // FindChild takes a dotted path from the root symbol.
                var channel = (IChannel)instrument.RootSymbol.FindChild("UV.UV_VIS_1");
                Assert.Equal(ChannelEvaluationType.Evaluation, channel.EvaluationType);
                Assert.Equal("UV.UV_VIS_1.AcquisitionOn", channel.AcquisitionOnCommand.Path);
                var wavelength = (INumericProperty)channel.Children["Wavelength"];
                Assert.Equal(190, wavelength.CmType.Range.Minimum);
                Assert.Equal(new[] { "Flow" }, ((ICommand)instrument.RootSymbol.FindChild("Pump.Purge")).Parameters.Select(p => p.Name));
                string text;
                Assert.True(instrument.TryGetPropertyValue("Sampler.TrayDescription", PropertyValueFormatOption.None, out text));
                Assert.Equal("R:A,B:2x4", text);
                // An unknown path makes TryGetPropertyValue return false; it does not throw.
                Assert.False(instrument.TryGetPropertyValue("Sampler.Nothing", PropertyValueFormatOption.None, out text));
            }
        }

        [Fact]
        public void SetsPropertiesAndRunsCommandsUnderControlOnly()
        {
            using (new CmSdkScope())
            {
                // Without control, the change is refused with an Error result rather than an
                // exception.
                Assert.True(Has(Connect().RequestPropertyChange("Pump.Flow", "1", PropertyValueParseOption.None, false), AuditLevel.Error));
                Controlled(instrument =>
                {
                    var flow = (INumericProperty)instrument.RootSymbol.FindChild("Pump.Flow");
                    Assert.False(Has(instrument.RequestPropertyChange("Pump.Flow", "2.5", PropertyValueParseOption.None, false), AuditLevel.Error));
                    Assert.Equal(2.5, flow.OnlineValue);
                    // Both the value 11 and setting Pump.Motor to On are refused with an Error,
                    // and the flow stays at 2.5.
                    Assert.True(Has(instrument.RequestPropertyChange("Pump.Flow", "11", PropertyValueParseOption.None, false), AuditLevel.Error));
                    Assert.True(Has(instrument.RequestPropertyChange("Pump.Motor", "On", PropertyValueParseOption.None, false), AuditLevel.Error));
                    Assert.Equal(2.5, flow.OnlineValue);

                    // Purge with Flow 4 sets the online flow to 4; Purge without its parameter,
                    // and an unknown command, each give an Error result.
                    instrument.ExecuteCommand("Pump.Purge", new Dictionary<string, string> { { "Flow", "4" } }, PropertyValueParseOption.None, false);
                    Assert.Equal(4, flow.OnlineValue);
                    Assert.True(Has(instrument.ExecuteCommand("Pump.Purge", false), AuditLevel.Error));
                    Assert.True(Has(instrument.ExecuteCommand("Pump.Nothing", false), AuditLevel.Error));
                    instrument.ExecuteCommand("Pump.MotorOff", false);
                    // MotorOff brings the flow down to 0.
                    Assert.Equal(0, flow.OnlineValue);
                });
            }
        }

        [Fact]
        public void ReadyCheckAndSmartOperationsFollowTheSymbols()
        {
            using (new CmSdkScope())
            {
                Controlled(instrument =>
                {
                    // Shutdown comes first, so the ready check is sure to find a UV error,
                    // whatever state earlier tests left.
                    instrument.ExecuteSmartShutdown(false);
                    var results = instrument.QueueControl.ReadyCheck();
                    Assert.Contains(results.Items, item => item.Level == AuditLevel.Error && item.DeviceName == "UV");
                    // After startup the ready check has no UV or Pump items, and the motor reads
                    // On.
                    instrument.ExecuteSmartStartup(false);
                    results = instrument.QueueControl.ReadyCheck();
                    Assert.DoesNotContain(results.Items, item => item.DeviceName == "UV" || item.DeviceName == "Pump");
                    string motor;
                    instrument.TryGetPropertyValue("Pump.Motor", PropertyValueFormatOption.None, out motor);
                    Assert.Equal("On", motor);
                });
            }
        }

        [Fact]
        public void ChecksAndRunsOnlineControlMethodsOnly()
        {
            using (new CmSdkScope())
            {
                // Logs on as Administrator for the method tests; the logoff after Controlled runs
                // only if no assertion inside has thrown.
                CmSdk.Logon.DoSilentLogon("admin", "admin", CmSdk.Logon.AvailableRoles.Single(r => r.Name == "Administrator"));
                Controlled(instrument =>
                {
                    var factory = CmSdk.GetItemFactory();
                    var method = factory.CreateInstrumentMethod("Prime", instrument, ScriptType.OnlineControl);
                    // GetOrInsertStage adds the immediate-commands stage if it is missing; the
                    // step that sets Pump.Flow to 0.8 goes into its first time step.
                    method.Script.Stages.GetOrInsertStage(OnlineControlStage.ImmediateCommands).TimeSteps[0].Steps.Add(method.Script.ElementFactory.CreateStep("Pump.Flow", "0.8"));
                    Assert.Empty(instrument.CheckMethod(method, MethodCheckOption.SemanticCheck).Items);
                    // Running the checked online-control method applies the step, so the flow
                    // reads 0.8.
                    Assert.Empty(instrument.ExecuteMethod(method, false).Items);
                    Assert.Equal(0.8, ((INumericProperty)instrument.RootSymbol.FindChild("Pump.Flow")).OnlineValue);
                    var separation = factory.CreateInstrumentMethod("Gradient", instrument, ScriptType.SeparationMethod);
                    // Running a separation method this way gives a Warning.
                    Assert.True(Has(instrument.ExecuteMethod(separation, false), AuditLevel.Warning));
                });
                CmSdk.Logon.DoLogoff();
            }
        }

        [Fact]
        public void QueueAddsMovesRemovesRunsAndStops()
        {
            using (new CmSdkScope())
            {
                Dionex.Chromeleon.Data.DataSourceManager.Reset();
                Controlled(instrument =>
                {
                    // Starts the instrument, which the ready-check test showed to clear its UV and
                    // Pump items before the queue is started.
                    instrument.ExecuteSmartStartup(false);
                    var queue = instrument.QueueControl;
                    var a = new Uri("chrom://localhost/ChromeleonLocal/Data/Calibration");
                    var b = new Uri("chrom://localhost/ChromeleonLocal/Data/Stability");
                    queue.AddItem(a);
                    queue.AddItem(b);
                    // Adding a URI that is already queued throws AggregateException.
                    Assert.Throws<AggregateException>(() => queue.AddItem(a));
                    // Moving index 1 to index 0 gives the order b, a.
                    queue.MoveItem(1, 0);
                    Assert.Equal(new[] { b, a }, queue.QueueItems.Select(i => i.SequenceUri));

                    var ended = new List<Uri>();
                    var idle = new ManualResetEventSlim();
                    // The handlers may run off the test thread, so the list is filled under its
                    // lock and read only after the idle wait.
                    queue.InjectionRunEnded += (s, e) => { lock (ended) ended.Add(e.InjectionUri); };
                    // Every run start asks the queue to stop after the current injection, so only
                    // one injection runs: b's.
                    queue.InjectionRunStarted += (s, e) => queue.StopQueue(StopOption.AfterInjection);
                    queue.PropertyChanged += (s, e) => { if (queue.QueueState == SequenceQueueState.Idle) idle.Set(); };
                    Assert.True(queue.CheckAndStartQueue().StartedSequenceQueue);
                    // Waits at most 20 s for the queue to go back to Idle.
                    Assert.True(idle.Wait(TimeSpan.FromSeconds(20)));
                    Assert.Single(ended);
                    // The stopped item b reads Cancelled; a never started and stays Pending.
                    Assert.Equal(SequenceQueueItemState.Cancelled, queue.QueueItems[0].RunState);
                    Assert.Equal(SequenceQueueItemState.Pending, queue.QueueItems[1].RunState);
                    // The remaining item moves to index 0 after the first removal, so removing
                    // index 0 twice empties the queue.
                    queue.RemoveItem(0);
                    queue.RemoveItem(0);
                    Assert.Equal(0, queue.QueueItems.Count);
                });
            }
        }

        [Fact]
        public void ListsSamplerPositionsAndInjectVolume()
        {
            using (new CmSdkScope())
            {
                var instrument = Connect();
                Assert.Equal(new[] { "Sampler" }, instrument.GetInjectDeviceNames());
                var positions = instrument.GetSamplerPositions();
                Assert.True(positions.Successful);
                Assert.Equal(16, positions.Positions.Count());
                Assert.Equal("B", positions.Positions.Last().TrayName);
                // An unknown device gives an unsuccessful result instead of throwing.
                Assert.False(instrument.GetSamplerPositions("Autosampler9").Successful);
                Assert.Equal(100, instrument.GetInjectVolumeType("Sampler").Range.Maximum);
            }
        }

        [Fact]
        public void OnlineAuditTrailRecordsWhatHappened()
        {
            using (new CmSdkScope())
            {
                Controlled(instrument =>
                {
                    // The count taken before the command lets Skip keep only the entries that the
                    // command adds.
                    var count = instrument.OnlineAuditTrail.Count;
                    instrument.ExecuteCommand("UV.LampOn", false);
                    var added = instrument.OnlineAuditTrail.Skip(count).ToList();
                    Assert.Contains(added, m => m.Category == AuditTrailMessageCategory.ManualCommand && m.Message == "UV.LampOn");
                    // One manual command gives two entries: the ManualCommand entry and a Command
                    // entry for the lamp change it caused.
                    Assert.Contains(added, m => m.Category == AuditTrailMessageCategory.Command && m.Message == "UV.Lamp = On");
                });
            }
        }
    }
}
