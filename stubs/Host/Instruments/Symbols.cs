// Stand-in for the host's instrument symbols (Dionex.Chromeleon.Common.Symbols.Interfaces, .Xml and
// .Helper) and the sampler tray layout (Dionex.Common.LogicUtil.TrayLayout): the symbol table of an
// instrument (devices, channels, properties, commands with parameters, structs) holding the online
// values that commands and property changes change.
namespace Dionex.Chromeleon.Common.Symbols.Interfaces
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Common.Symbols.Xml;

    /// <summary>Visibility level of a symbol or severity of a message; service levels are negative.</summary>
    public enum AuditLevel
    {
        Debug = -128, Service = -96, Diagnostics = -64, Performance = -48, Expert = -32, Advanced = -16,
        None = 0, Normal = 1, Message = 2, Warning = 3, Error = 4, Abort = 5
    }

    public enum ResolvePathOptions { Default }

    public enum ChannelEvaluationType { Unknown, Evaluation, Diagnostics }

    public interface ISymbolCollection : IEnumerable<ISymbol>
    {
        bool CanChange { get; }
        event ListChangedEventHandler ListChanged;
        ISymbol this[string index] { get; }
    }

    public interface ISymbol
    {
        string Name { get; }
        /// <summary>Dotted path from the instrument, e.g. "Pump.Flow"; empty for the table itself.</summary>
        string Path { get; }
        ISymbol Parent { get; }
        ISymbolCollection Children { get; }
        AuditLevel AuditLevel { get; }
        ISymbol Child(string symbolPath);
    }

    public interface ISymbolTable : ISymbol
    {
        IXmlSymbolTable XmlSymbolTable { get; }
        bool TryGetOnlineSymbolValue(string symbolPath, ResolvePathOptions options, out IValue value);
    }

    public interface IProperty : ISymbol
    {
        IValue OnlineSymbolValue { get; }
        IType ValueType { get; }
    }

    public interface INumericProperty : IProperty
    {
        ITypeNumeric TypeNumeric { get; }
    }

    public interface IStringProperty : IProperty { }

    public interface IDevice : ISymbol
    {
        bool HasDynamicProperties { get; }
        IProperty DefaultGetProperty { get; }
        IProperty DefaultSetProperty { get; }
    }

    public interface IChannel : IDevice
    {
        ICommand AcquisitionOffCommand { get; }
        ICommand AcquisitionOnCommand { get; }
        IProperty SignalProperty { get; }
        bool Is3DChannel { get; }
        ChannelEvaluationType EvaluationType { get; }
    }

    public interface IStruct : ISymbol
    {
        IProperty DefaultGetProperty { get; }
        IProperty DefaultSetProperty { get; }
    }

    public interface ICommand : ISymbol { }

    public interface IParameter : ISymbol
    {
        bool ByName { get; }
        bool Required { get; }
        IType ValueType { get; }
    }

    public interface INumericParameter : IParameter
    {
        ITypeNumeric TypeNumeric { get; }
    }

    public interface IStringParameter : IParameter { }

    public interface IReferenceParameter : IParameter { }

    /// <summary>Children of a symbol, in the order of the settings file.</summary>
    public class SymbolCollection : ISymbolCollection
    {
        private readonly BindingList<ISymbol> m_Items = new BindingList<ISymbol>();

        public SymbolCollection()
        {
            m_Items.ListChanged += (sender, e) => ListChanged?.Invoke(this, e);
        }

        public bool CanChange => true;

        public event ListChangedEventHandler ListChanged;

        public ISymbol this[string index] => m_Items.FirstOrDefault(s => string.Equals(s.Name, index, StringComparison.OrdinalIgnoreCase));

        public void Add(ISymbol symbol) => m_Items.Add(symbol);

        public IEnumerator<ISymbol> GetEnumerator() => m_Items.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Common part of every symbol: name, parent, children and path lookup.</summary>
    public class Symbol : ISymbol
    {
        public Symbol(string name, AuditLevel auditLevel = AuditLevel.Normal)
        {
            Name = name;
            AuditLevel = auditLevel;
            SymbolChildren = new SymbolCollection();
        }

        public string Name { get; }
        public ISymbol Parent { get; private set; }
        public AuditLevel AuditLevel { get; }
        public SymbolCollection SymbolChildren { get; }
        public ISymbolCollection Children => SymbolChildren;
        public string Description { get; set; }

        public string Path => Parent == null ? string.Empty : (Parent.Path.Length == 0 ? Name : Parent.Path + "." + Name);

        public T Add<T>(T child) where T : Symbol
        {
            child.Parent = this;
            SymbolChildren.Add(child);
            return child;
        }

        public ISymbol Child(string symbolPath)
        {
            ISymbol current = this;
            foreach (var part in symbolPath.Split('.'))
            {
                current = current?.Children[part.Trim()];
            }
            return current;
        }

        public override string ToString() => Path.Length == 0 ? Name : Path;
    }

    /// <summary>A property; its online value follows its type, and a read-only one is changed only by the instrument.</summary>
    public abstract class Property : Symbol, IProperty
    {
        protected Property(string name, IType type, IValue value, bool readOnly, AuditLevel auditLevel = AuditLevel.Normal)
            : base(name, auditLevel)
        {
            ValueType = type;
            OnlineSymbolValue = value;
            ReadOnly = readOnly;
        }

        public IValue OnlineSymbolValue { get; }
        public IType ValueType { get; }
        public ITypeNumeric TypeNumeric => ValueType as ITypeNumeric;
        public bool ReadOnly { get; }
        public bool IsNumeric => ValueType is ITypeNumeric;

        /// <summary>Checks the text against the type and sets it; returns the error message or null.</summary>
        public string TrySetText(string text, System.Globalization.CultureInfo culture)
        {
            var numeric = OnlineSymbolValue as INumericValue;
            try
            {
                if (numeric != null)
                {
                    double parsed;
                    if (!double.TryParse(text, System.Globalization.NumberStyles.Float, culture, out parsed))
                    {
                        return string.Format("'{0}' is not a number for {1}.", text, Path);
                    }
                    numeric.Value = parsed;
                }
                else
                {
                    ((IStringValue)OnlineSymbolValue).Value = text;
                }
                return null;
            }
            catch (ArgumentException ex)
            {
                var range = TypeNumeric?.Range;
                return range == null ? string.Format("{0}: {1}", Path, ex.Message.Split('\n')[0].Replace(" (Parameter 'value')", string.Empty))
                    : string.Format("{0}: {1} is out of range [{2} .. {3}].", Path, text, range.Minimum, range.Maximum);
            }
        }
    }

    public class NumericProperty : Property, INumericProperty
    {
        public NumericProperty(string name, ITypeNumeric type, bool readOnly, AuditLevel auditLevel = AuditLevel.Normal)
            : base(name, type, new NumericValue(type, type.Default), readOnly, auditLevel) { }
    }

    public class StringProperty : Property, IStringProperty
    {
        public StringProperty(string name, ITypeString type, bool readOnly, AuditLevel auditLevel = AuditLevel.Normal)
            : base(name, type, new StringValue(type, type.Default), readOnly, auditLevel) { }
    }

    /// <summary>A group of properties with a default property to read and one to set.</summary>
    public class Struct : Symbol, IStruct
    {
        public Struct(string name, AuditLevel auditLevel = AuditLevel.Normal) : base(name, auditLevel) { }

        public string DefaultGetName { get; set; }
        public string DefaultSetName { get; set; }
        public IProperty DefaultGetProperty => DefaultGetName == null ? null : Children[DefaultGetName] as IProperty;
        public IProperty DefaultSetProperty => DefaultSetName == null ? null : Children[DefaultSetName] as IProperty;
    }

    /// <summary>A device; a device whose custom variables change at run time has dynamic properties.</summary>
    public class Device : Struct, IDevice
    {
        public Device(string name, bool hasDynamicProperties, AuditLevel auditLevel = AuditLevel.Normal) : base(name, auditLevel)
        {
            HasDynamicProperties = hasDynamicProperties;
        }

        public bool IsInjectDevice { get; set; }
        public bool HasDynamicProperties { get; }
    }

    /// <summary>A detector channel, switched by its AcquisitionOn and AcquisitionOff commands.</summary>
    public class Channel : Device, IChannel
    {
        public Channel(string name, AuditLevel auditLevel = AuditLevel.Normal) : base(name, false, auditLevel) { }

        public ICommand AcquisitionOffCommand => Children["AcquisitionOff"] as ICommand;
        public ICommand AcquisitionOnCommand => Children["AcquisitionOn"] as ICommand;
        public IProperty SignalProperty => Children["Signal"] as IProperty;
        public bool Is3DChannel { get; set; }
        public ChannelEvaluationType EvaluationType { get; set; }
    }

    /// <summary>One change that a command makes: sets a property to a fixed text or to a parameter's value.</summary>
    public class CommandEffect
    {
        public string PropertyPath { get; set; }
        public string Value { get; set; }
        public string FromParameter { get; set; }
    }

    public class Command : Symbol, ICommand
    {
        public Command(string name, AuditLevel auditLevel = AuditLevel.Normal) : base(name, auditLevel) { }

        public List<CommandEffect> Effects { get; } = new List<CommandEffect>();
    }

    public class NumericParameter : Parameter, INumericParameter
    {
        public NumericParameter(string name, ITypeNumeric type, bool required) : base(name, type, required) { }
    }

    public class StringParameter : Parameter, IStringParameter
    {
        public StringParameter(string name, ITypeString type, bool required) : base(name, type, required) { }
    }

    public abstract class Parameter : Symbol, IParameter
    {
        protected Parameter(string name, IType type, bool required) : base(name)
        {
            ValueType = type;
            Required = required;
        }

        public bool ByName => true;
        public bool Required { get; }
        public IType ValueType { get; }
        public ITypeNumeric TypeNumeric => ValueType as ITypeNumeric;
    }

    /// <summary>The symbol table of one instrument: its root is the instrument.</summary>
    public class SymbolTable : Symbol, ISymbolTable, IXmlSymbolTable
    {
        public SymbolTable(string name) : base(name) { }

        public IXmlSymbolTable XmlSymbolTable => this;

        /// <summary>The offline view shares the devices (this stand-in keeps one table).</summary>
        public IOfflineSymbolTable CreateOfflineSymbolTable(bool withoutLogging) => new OfflineSymbolTable(this);

        public bool TryGetOnlineSymbolValue(string symbolPath, ResolvePathOptions options, out IValue value)
        {
            var property = Child(symbolPath) as IProperty;
            value = property?.OnlineSymbolValue;
            return property != null;
        }

        private class OfflineSymbolTable : IOfflineSymbolTable
        {
            public OfflineSymbolTable(ISymbolTable root) { RootSymbol = root; }
            public ISymbolTable RootSymbol { get; }
        }
    }
}

namespace Dionex.Chromeleon.Common.Symbols.Xml
{
    using Dionex.Chromeleon.Common.Symbols.Interfaces;

    public interface IOfflineSymbolTable
    {
        ISymbolTable RootSymbol { get; }
    }

    public interface IXmlSymbolTable
    {
        IOfflineSymbolTable CreateOfflineSymbolTable(bool withoutLogging);
    }
}

namespace Dionex.Chromeleon.Common.Symbols.Helper
{
    using System.Collections.Generic;
    using System.Linq;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Common.LogicUtil.TrayLayout;

    public static class DeviceHelper
    {
        /// <summary>The devices that inject (samplers), in table order.</summary>
        public static IEnumerable<IDevice> GetInjectDevices(ISymbolTable symbols)
        {
            return symbols.Children.OfType<Device>().Where(device => device.IsInjectDevice).Cast<IDevice>().ToList();
        }

        /// <summary>The tray definition is the text of the sampler's TrayDescription property, where it has one.</summary>
        public static bool TryGetTrayDefinition(this IDevice device, out string trayDefinition)
        {
            trayDefinition = GenericSampler.GetTrayDescriptionProperty(device)?.OnlineSymbolValue?.BindingValue as string;
            return !string.IsNullOrEmpty(trayDefinition);
        }
    }

    public static class GenericSampler
    {
        public static IProperty GetInjectVolumeProperty(IDevice device) => device.Children["Volume"] as IProperty;

        public static IProperty GetTrayDescriptionProperty(IDevice device) => device.Children["TrayDescription"] as IProperty;

        /// <summary>Positions from the sampler's Position property: its discrete values name the positions.</summary>
        public static IEnumerable<RackPosition> GetRackPositionsFromPositionProperty(IDevice device)
        {
            var type = (device.Children["Position"] as IProperty)?.ValueType as DataTypes.ITypeString;
            if (type == null)
            {
                return Enumerable.Empty<RackPosition>();
            }
            return type.DiscreteValues.Select(value => RackPosition.Parse(value.Value)).ToList();
        }
    }

    public class PositionHelper
    {
        private readonly IDevice m_Device;

        public PositionHelper(IDevice device) { m_Device = device; }

        public IEnumerable<RackPosition> SamplerPositions() => GenericSampler.GetRackPositionsFromPositionProperty(m_Device);
    }
}

namespace Dionex.Common.LogicUtil.TrayLayout
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>A position such as "R:A1": tray (rack) prefix R, tray A, tube 1.</summary>
    public class RackPosition
    {
        public RackPosition(string trayName, string tubeName, string positionPrefix)
        {
            PositionPrefix = positionPrefix;
            TrayName = trayName;
            TubeName = tubeName;
        }

        public string PositionPrefix { get; }
        public string TrayName { get; }
        public string TubeName { get; }

        public static RackPosition Parse(string text)
        {
            var colon = text.IndexOf(':');
            var prefix = colon < 0 ? string.Empty : text.Substring(0, colon);
            var rest = text.Substring(colon + 1);
            var digit = 0;
            while (digit < rest.Length && !char.IsDigit(rest[digit])) digit++;
            return new RackPosition(rest.Substring(0, digit), rest.Substring(digit), prefix);
        }

        public override string ToString() => (PositionPrefix.Length == 0 ? string.Empty : PositionPrefix + ":") + TrayName + TubeName;
    }

    /// <summary>
    /// A tray definition in its plain form: drawers separated by ';', each "prefix:trays:rows x columns",
    /// e.g. "R:A,B:2x3" gives R:A1 .. R:A6 and R:B1 .. R:B6.
    /// </summary>
    public class RackDescription : IEnumerable<RackPosition>
    {
        private readonly List<RackPosition> m_Positions = new List<RackPosition>();

        public RackDescription(string trayDefinition)
        {
            foreach (var drawer in (trayDefinition ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = drawer.Split(':');
                if (parts.Length != 3) throw new FormatException("Tray definition '" + drawer + "' is not 'prefix:trays:rows x columns'.");
                var size = parts[2].ToLowerInvariant().Split('x');
                var count = int.Parse(size[0], CultureInfo.InvariantCulture) * int.Parse(size[1], CultureInfo.InvariantCulture);
                foreach (var tray in parts[1].Split(','))
                {
                    for (var tube = 1; tube <= count; tube++)
                    {
                        m_Positions.Add(new RackPosition(tray.Trim(), tube.ToString(CultureInfo.InvariantCulture), parts[0].Trim()));
                    }
                }
            }
        }

        public IEnumerator<RackPosition> GetEnumerator() => m_Positions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Dionex.Chromeleon.Symbols.Helper
{
    using System.Collections.Generic;
    using System.Linq;
    using Dionex.Chromeleon.Common.Symbols.Helper;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using Dionex.Common.LogicUtil.TrayLayout;

    /// <summary>The inject devices of a symbol table or a method, and a sampler's volume property and positions, as the data items ask for them.</summary>
    public static class InjectDeviceExtensions
    {
        public static IEnumerable<IDevice> GetInjectDevices(this ISymbolTable symbols) => DeviceHelper.GetInjectDevices(symbols);

        public static IProperty GetInjectVolumeProperty(this IDevice device) => GenericSampler.GetInjectVolumeProperty(device);

        /// <summary>The positions of the sampler's tray definition, else those of its Position property.</summary>
        public static IEnumerable<RackPosition> GetRackPositions(this IDevice device)
        {
            string trayDefinition;
            var rack = device.TryGetTrayDefinition(out trayDefinition) ? new RackDescription(trayDefinition).ToList() : new List<RackPosition>();
            return rack.Count > 0 ? rack : new PositionHelper(device).SamplerPositions();
        }

        public static IEnumerable<RackPosition> GetSamplerPositions(this IDevice device) => device.GetRackPositions();

        /// <summary>The inject device whose symbols the method's steps use, else the first of its symbol table; null without one.</summary>
        public static IDevice GetInjectDevice(this IMethod method)
        {
            var devices = method.SymbolTable == null ? new List<IDevice>() : method.SymbolTable.GetInjectDevices().ToList();
            var paths = Steps(method).Where(step => step.Symbol != null).Select(step => step.Symbol.Path).ToList();
            return devices.FirstOrDefault(device => paths.Any(path => path.StartsWith(device.Name + ".", System.StringComparison.OrdinalIgnoreCase)))
                ?? devices.FirstOrDefault();
        }

        private static IEnumerable<ISymbolStepNode> Steps(ISyntaxNode node)
        {
            return node.Children.OfType<ISymbolStepNode>().Concat(node.Children.SelectMany(Steps));
        }
    }
}
