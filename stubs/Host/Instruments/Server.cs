// Stand-in for the host's instrument server (Dionex.Chromeleon.Instruments.Server and the server's
// audit trail categories, Dionex.InstrumentServerInterfaces): ready check results, queue states, smart
// operations, and the plain settings file (Instruments.xml) from which the servers, their instruments
// and the instruments' symbol tables are built.
namespace Dionex.InstrumentServerInterfaces
{
    public enum AuditTrailMessageCategory
    {
        UnknownEnumValue, Information, Warning, Error, AbortError, Command, Protocol, Message, Triggered, TriggeredCommand,
        ManualCommand, DeviceLog, UserLog, PreconditionLog, PostAcquisitionStep, ConditionalClause, InjectionStart, InjectionEnd,
        MethodStart, MethodEnd, WakeUpStart, WakeUpEnd, StartupStart, StartupEnd, ShutdownStart, ShutdownEnd, StandbyStart,
        StandbyEnd, SequenceStart, SequenceEnd, QueueStart, QueueEnd, SstResultFailed, SstResultPassed, SstResultNaToFailed,
        SstResultNaToPassed, SstResultNotExecuted, SstInformation, SstAbort, MacroReplacement, ManualAcquisitionStart,
        ManualAcquisitionEnd, InjectionTrayDescription, FractionTrayDescription, FractionTubeInformation
    }
}

namespace Dionex.Chromeleon.Instruments.Server
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;

    public enum SequenceQueueItemState
    {
        UnknownEnumValue, Downloading, PendingStartAfterDownload, Pending, WaitingForStart, RunningWakeUp, RunningSmartStartup,
        Running, Cancelled, Failed, Finished, Uploading, DownloadFailed, UploadFailed, Paused
    }

    public enum QueueCompletionOperation { UnknownEnumValue, None, RunSmartShutdown, RunSmartStandby }

    public enum SmartXOperation { LastSmartOperationSoftware, LastSmartOperationSmartsOnly, StandBy, ShutDown }

    public class StartSmartXParameters
    {
        public StartSmartXParameters(SmartXOperation operation, Uri url = null)
        {
            Operation = operation;
            Url = url;
        }

        public SmartXOperation Operation { get; }
        public Uri Url { get; }
    }

    public class ReadyCheckResultItem
    {
        public ReadyCheckResultItem(string message, AuditLevel level, Uri sourceUrl, string deviceName = null)
        {
            Message = message;
            Level = level;
            SourceUrl = sourceUrl;
            DeviceName = deviceName ?? string.Empty;
            SourcePositionId = string.Empty;
        }

        public string DeviceName { get; }
        public AuditLevel Level { get; }
        public string Message { get; }
        public string SourcePositionId { get; }
        public Uri SourceUrl { get; }

        public override string ToString() => Level + ": " + Message;
    }

    public class ReadyCheckResults
    {
        public ReadyCheckResults(IEnumerable<ReadyCheckResultItem> items)
        {
            Items = items.ToList();
        }

        public IList<ReadyCheckResultItem> Items { get; }
        public bool StartedSequenceQueue { get; set; }

        public bool HasErrors => Items.Any(item => item.Level >= AuditLevel.Error);
        public bool HasWarnings => Items.Any(item => item.Level == AuditLevel.Warning);
    }

    public class EmergencyMethod
    {
        public EmergencyMethod(Uri originalUrl)
        {
            OriginalUrl = originalUrl;
        }

        public Uri OriginalUrl { get; }
        public Uri LocalUrl => OriginalUrl;
        public bool IsDownloaded => false;
    }

    public interface IWcfInstrument
    {
        string Name { get; }
    }

    /// <summary>A ready-check condition of an instrument: a property must reach a minimum or equal a text.</summary>
    public class ReadyCondition
    {
        public string PropertyPath { get; set; }
        public double? Minimum { get; set; }
        public string EqualsText { get; set; }
        public AuditLevel Level { get; set; }
        public string Message { get; set; }
    }

    /// <summary>What the settings file says of one instrument beside its symbols.</summary>
    public class InstrumentSettings
    {
        public string Name { get; set; }
        public bool Available { get; set; } = true;
        public string ControlledBy { get; set; }
        public double InjectionSeconds { get; set; }
        public bool EnforcePrintReport { get; set; }
        public bool EnforceExportReport { get; set; }
        public bool EnforceSaveElectronicReport { get; set; }
        public SymbolTable Symbols { get; set; }
        public List<ReadyCondition> Checks { get; } = new List<ReadyCondition>();
        public Dictionary<SmartXOperation, List<CommandEffect>> SmartOperations { get; } = new Dictionary<SmartXOperation, List<CommandEffect>>();
    }

    /// <summary>Reads Instruments.xml: servers, instruments, devices, channels, structs, properties, commands, checks, smart operations.</summary>
    public static class InstrumentServerSettings
    {
        public static IList<KeyValuePair<string, IList<InstrumentSettings>>> Load(string path)
        {
            var root = XDocument.Load(path).Root;
            return root.Elements("Server").Select(server => new KeyValuePair<string, IList<InstrumentSettings>>(
                (string)server.Attribute("Name"), server.Elements("Instrument").Select(ReadInstrument).ToList())).ToList();
        }

        private static InstrumentSettings ReadInstrument(XElement element)
        {
            var settings = new InstrumentSettings
            {
                Name = (string)element.Attribute("Name"),
                Available = (bool?)element.Attribute("Available") ?? true,
                ControlledBy = (string)element.Attribute("ControlledBy"),
                InjectionSeconds = (double?)element.Attribute("InjectionSeconds") ?? 0.1,
                EnforcePrintReport = (bool?)element.Attribute("EnforcePrintReport") ?? false,
                EnforceExportReport = (bool?)element.Attribute("EnforceExportReport") ?? false,
                EnforceSaveElectronicReport = (bool?)element.Attribute("EnforceSaveElectronicReport") ?? false,
                Symbols = new SymbolTable((string)element.Attribute("Name")),
            };
            ReadChildren(settings.Symbols, element);
            foreach (var check in element.Elements("Check"))
            {
                settings.Checks.Add(new ReadyCondition
                {
                    PropertyPath = (string)check.Attribute("Property"),
                    Minimum = (double?)check.Attribute("Min"),
                    EqualsText = (string)check.Attribute("Equals"),
                    Level = (AuditLevel)Enum.Parse(typeof(AuditLevel), (string)check.Attribute("Level") ?? "Warning"),
                    Message = (string)check.Attribute("Message"),
                });
            }
            foreach (var operation in new[] { "SmartStartup", "SmartStandby", "SmartShutdown" })
            {
                var key = operation == "SmartStartup" ? SmartXOperation.LastSmartOperationSmartsOnly : operation == "SmartStandby" ? SmartXOperation.StandBy : SmartXOperation.ShutDown;
                settings.SmartOperations[key] = element.Elements(operation).Elements("Set").Select(ReadEffect).ToList();
            }
            settings.SmartOperations[SmartXOperation.LastSmartOperationSoftware] = settings.SmartOperations[SmartXOperation.LastSmartOperationSmartsOnly];
            return settings;
        }

        private static void ReadChildren(Symbol parent, XElement element)
        {
            foreach (var child in element.Elements())
            {
                var name = (string)child.Attribute("Name");
                var level = (child.Attribute("Level") == null ? (AuditLevel?)null : (AuditLevel)Enum.Parse(typeof(AuditLevel), (string)child.Attribute("Level"))) ?? AuditLevel.Normal;
                switch (child.Name.LocalName)
                {
                    case "Device":
                    case "Sampler":
                        var device = parent.Add(new Device(name, (bool?)child.Attribute("Dynamic") ?? false, level) { IsInjectDevice = child.Name.LocalName == "Sampler" });
                        SetDefaults(device, child);
                        ReadChildren(device, child);
                        break;
                    case "Channel":
                        var channel = parent.Add(new Channel(name, level)
                        {
                            Is3DChannel = (bool?)child.Attribute("Is3D") ?? false,
                            EvaluationType = (ChannelEvaluationType)Enum.Parse(typeof(ChannelEvaluationType), (string)child.Attribute("Evaluation") ?? "Evaluation"),
                        });
                        SetDefaults(channel, child);
                        ReadChildren(channel, child);
                        break;
                    case "Struct":
                        var structSymbol = parent.Add(new Struct(name, level));
                        SetDefaults(structSymbol, child);
                        ReadChildren(structSymbol, child);
                        break;
                    case "Numeric":
                        parent.Add(new NumericProperty(name, NumericType(child), (bool?)child.Attribute("ReadOnly") ?? false, level));
                        break;
                    case "String":
                        parent.Add(new StringProperty(name, StringType(child), (bool?)child.Attribute("ReadOnly") ?? false, level));
                        break;
                    case "Command":
                        var command = parent.Add(new Command(name, level));
                        ReadChildren(command, child);
                        command.Effects.AddRange(child.Elements("Set").Select(ReadEffect));
                        break;
                    case "NumericParameter":
                        parent.Add(new NumericParameter(name, NumericType(child), (bool?)child.Attribute("Required") ?? false));
                        break;
                    case "StringParameter":
                        parent.Add(new StringParameter(name, StringType(child), (bool?)child.Attribute("Required") ?? false));
                        break;
                }
            }
        }

        private static void SetDefaults(Struct symbol, XElement element)
        {
            symbol.DefaultGetName = (string)element.Attribute("DefaultGet");
            symbol.DefaultSetName = (string)element.Attribute("DefaultSet");
        }

        private static CommandEffect ReadEffect(XElement element) => new CommandEffect
        {
            PropertyPath = (string)element.Attribute("Property"),
            Value = (string)element.Attribute("Value"),
            FromParameter = (string)element.Attribute("FromParameter"),
        };

        private static TypeNumeric NumericType(XElement element)
        {
            var min = (double?)element.Attribute("Min");
            var max = (double?)element.Attribute("Max");
            return new TypeNumeric(min.HasValue && max.HasValue ? new Range<double>(min.Value, max.Value) : null, (double?)element.Attribute("Default"),
                (int?)element.Attribute("Digits") ?? 3, (string)element.Attribute("Unit") ?? string.Empty, null);
        }

        private static TypeString StringType(XElement element)
        {
            var values = new DiscreteValueCollection<string>();
            foreach (var value in ((string)element.Attribute("Values") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                values.Add(new DiscreteValue<string>(value.Trim(), value.Trim()));
            }
            return new TypeString((int?)element.Attribute("MaxLength") ?? 256, (string)element.Attribute("Default"), values);
        }

        /// <summary>The checks of an instrument against its current values.</summary>
        public static IEnumerable<ReadyCheckResultItem> Check(InstrumentSettings settings, Uri source)
        {
            foreach (var condition in settings.Checks)
            {
                var property = settings.Symbols.Child(condition.PropertyPath) as IProperty;
                var value = property?.OnlineSymbolValue?.BindingValue;
                var met = property != null && (condition.Minimum.HasValue
                    ? value is double && (double)value >= condition.Minimum.Value
                    : string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), condition.EqualsText, StringComparison.OrdinalIgnoreCase));
                if (!met)
                {
                    yield return new ReadyCheckResultItem(condition.Message, condition.Level, source, condition.PropertyPath.Split('.')[0]);
                }
            }
        }
    }
}
