// Example of the SDK's instruments: servers and instruments, connection and control, symbols, property
// changes and commands, smart startup, the sequence queue with its ready check, sampler positions and
// the online audit trail, against the instrument server stand-in (stubs/Host/Instruments/Instruments.xml).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

namespace Brimerel.Chromeleon.SdkExample
{
    internal static class InstrumentsExample
    {
        public static void Run()
        {
            var access = CmSdk.GetInstrumentAccess();
            Console.WriteLine("Instrument access: " + access.Status);
            foreach (var server in access.Servers)
            {
                Console.WriteLine("  server {0} ({1}): {2}", server.Name, server.Address, string.Join(", ", server.Instruments.Select(i => i.Name)));
            }

            // First throws if the localhost server has no instrument named IC2. The connection
            // result and the instrument's Error text are printed on one line.
            var unavailable = access.FindServer("localhost").Instruments.First(i => i.Name == "IC2");
            Console.WriteLine("Connect {0}: {1} {2}", unavailable.Name, unavailable.ConnectAsync().Result, unavailable.Error);

            IInstrument instrument;
            access.TryFindInstrument(new Uri("ci://localhost/HPLC1"), out instrument);
            Console.WriteLine("Connect {0}: {1}", instrument.Name, instrument.ConnectAsync().Result);
            // Printing starts at the root's children with a two-space indent; the root symbol
            // itself is not printed.
            PrintSymbols(instrument.RootSymbol, "  ");
            string flow;
            instrument.TryGetPropertyValue("Pump.Flow", PropertyValueFormatOption.None, out flow);
            Console.WriteLine("Pump.Flow = " + flow);

            // This change is requested before TakeControl, so the printed result shows how the
            // instrument answers without control.
            Print("Set Pump.Flow without control", instrument.RequestPropertyChange("Pump.Flow", "1.5", PropertyValueParseOption.None, false));
            instrument.TakeControl();
            Console.WriteLine("Controlled: {0} by {1}", instrument.Controlled, instrument.UserWithControl);
            Print("Set Pump.Flow = 2.5", instrument.RequestPropertyChange("Pump.Flow", "2.5", PropertyValueParseOption.None, false));
            // The online value is read after both 2.5 and 25 were requested, so it shows which of
            // the two values the instrument kept.
            Print("Set Pump.Flow = 25", instrument.RequestPropertyChange("Pump.Flow", "25", PropertyValueParseOption.None, false));
            Console.WriteLine("Pump.Flow online value: " + ((INumericProperty)instrument.RootSymbol.FindChild("Pump.Flow")).OnlineValue);
            // Command parameters are given by name in a dictionary, with their values as text.
            Print("Command Pump.Purge Flow = 3", instrument.ExecuteCommand("Pump.Purge", new Dictionary<string, string> { { "Flow", "3" } }, PropertyValueParseOption.None, false));
            Print("Command UV.UV_VIS_1.AcquisitionOn", instrument.ExecuteCommand("UV.UV_VIS_1.AcquisitionOn", false));
            Print("Smart startup", instrument.ExecuteSmartStartup(false));
            string motor;
            instrument.TryGetPropertyValue("Pump.Motor", PropertyValueFormatOption.None, out motor);
            // The type is written in full because its namespace is not among the usings.
            Brimerel.Chromeleon.Sdk.Interfaces.Types.INumericValue flowValue;
            // This call takes the device and the property as two names rather than a dotted path,
            // and returns a typed numeric value instead of text.
            instrument.TryGetGenericSymbolValue("Pump", "Flow", out flowValue);
            Console.WriteLine("After smart startup: Pump.Motor = {0}, Pump.Flow = {1}", motor, flowValue.Value);

            Console.WriteLine("Inject devices: " + string.Join(", ", instrument.GetInjectDeviceNames()));
            var positions = instrument.GetSamplerPositions();
            Console.WriteLine("Sampler positions ({0}): {1}", positions.Successful, string.Join(" ", positions.Positions.Select(p => p.ToString())));
            // For a sampler name the instrument does not have, the error message is printed
            // instead of positions.
            Console.WriteLine("Unknown sampler: " + instrument.GetSamplerPositions("Autosampler9").ErrorMessage);
            var volume = instrument.GetInjectVolumeType();
            Console.WriteLine("Inject volume: {0} .. {1} {2}", volume.Range.Minimum, volume.Range.Maximum, volume.Unit);

            // The queue runs while the instrument is still under control; control is released only
            // afterwards.
            RunQueue(instrument);

            instrument.ReleaseControl();
            Console.WriteLine("Online audit trail:");
            foreach (var message in instrument.OnlineAuditTrail)
            {
                // The time is formatted to milliseconds, and the category is left-aligned in a
                // 16-character column.
                Console.WriteLine("  {0:HH:mm:ss.fff} {1,-16} {2}", message.Time, message.Category, message.Message);
            }
            instrument.Disconnect();
        }

        /// <summary>
        /// Queues the sequence that the data section created from the workflow and the data vault's calibration;
        /// the queue runs their injections that are still to run.
        /// </summary>
        private static void RunQueue(IInstrument instrument)
        {
            var first = new Uri("chrom://localhost/ChromeleonLocal/Data/Assay%201");
            var second = new Uri("chrom://localhost/ChromeleonLocal/Data/Calibration");

            var queue = instrument.QueueControl;
            // The two sequences are added, then the item at index 1 is moved to index 0. The first
            // print shows the queue's order after that move.
            queue.AddItem(first);
            queue.AddItem(second);
            queue.MoveItem(1, 0);
            Console.WriteLine("Queue: " + string.Join(", ", queue.QueueItems.Select(i => i.SequenceUri.Segments.Last() + " " + i.RunState)));
            // After the item at index 1 is removed, the first sequence is added again at the end.
            queue.RemoveItem(1);
            queue.AddItem(first);
            queue.CreateReportingMonitor(second);
            Console.WriteLine("Report policies: print {0}, export {1}, electronic report {2}", queue.EnforcePrintReport, queue.EnforceExportReport, queue.EnforceSaveElectronicReport);

            Print("Ready check", queue.ReadyCheck());
            // The event is set only when QueueState changes to Idle. All handlers are attached
            // before CheckAndStartQueue so that no event from the start is missed.
            var done = new ManualResetEventSlim();
            queue.InjectionRunStarted += (s, e) => Console.WriteLine("  injection started: " + e.InjectionUri);
            queue.InjectionRunEnded += (s, e) => Console.WriteLine("  injection ended:   " + e.InjectionUri);
            queue.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "QueueState" && queue.QueueState == SequenceQueueState.Idle) done.Set();
            };
            var results = queue.CheckAndStartQueue();
            Print("Check and start", results);
            // The wait happens only when the queue actually started, and it lasts at most 30
            // seconds. Its return value is ignored, so the final queue print happens either way.
            if (results.StartedSequenceQueue)
            {
                done.Wait(TimeSpan.FromSeconds(30));
            }
            Console.WriteLine("Queue: " + string.Join(", ", queue.QueueItems.Select(i => i.SequenceUri.Segments.Last() + " " + i.RunState)));
        }

        private static void PrintSymbols(ISymbol symbol, string indent)
        {
            foreach (var child in symbol.Children)
            {
                // The type tests run in order and the first match wins, so a symbol of several
                // kinds gets the earliest label; "struct" is the label when none match.
                Console.WriteLine("{0}{1} ({2})", indent, child.Name, child is ICommand ? "command" : child is IParameter ? "parameter" : child is IProperty ? "property" : child is IChannel ? "channel" : child is IDevice ? "device" : "struct");
                // Each level of recursion adds two spaces to the indent, so the output shows the
                // symbol tree's depth.
                PrintSymbols(child, indent + "  ");
            }
        }

        private static void Print(string what, IReadyCheckResults results)
        {
            var items = results.Items.ToList();
            // An empty list of items prints "done"; otherwise each item's level and message are
            // joined by "; ".
            Console.WriteLine("{0}: {1}", what, items.Count == 0 ? "done" : string.Join("; ", items.Select(i => i.Level + " " + i.Message)));
        }
    }
}
