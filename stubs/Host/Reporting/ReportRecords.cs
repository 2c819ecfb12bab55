// Stand-in for the part of the host's data layer that report formulas read (Dionex.Chromeleon.Data,
// Dionex.Chromeleon.Functionality.DataItemUtilities): the sample data records the formula engine's categories
// evaluate, made from the data vault server's sequences, injections and queries, and the channel, signal,
// chromatogram and peak lookups of an injection. Signals, chromatograms and peaks are the raw-data part
// (stubs/Host/RawData and Data/RawDataItems.cs): here they get what formula evaluation reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess;
using Dionex.Chromeleon.Common.DataTypes;
using Dionex.Common.ReportFormula;

namespace Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess
{
	/// <summary>What a report is evaluated for: sample data records, or an item that gives them.</summary>
	public interface IReportRecordSource
	{
		SequenceRecord ToReportRecord();
	}

	public partial class SequenceRecord : IReportRecordSource
	{
		public SequenceRecord ToReportRecord() => this;
	}
}

namespace Dionex.Chromeleon.Data
{
	public partial interface ISequence : IReportRecordSource
	{
	}

	public partial interface IInjectionQueryDataItem : IReportRecordSource
	{
	}

	public partial class Sequence
	{
		public SequenceRecord ToReportRecord() => ReportRecords.ToReportRecord(this);
	}

	public partial class InjectionQueryDataItem
	{
		public SequenceRecord ToReportRecord() => ReportRecords.ToReportRecord(this);
	}

	public partial interface IChromatogram
	{
		IList<IPeak> Peaks { get; }
	}

	public partial class ChromatogramItem
	{
		private static readonly IList<IPeak> s_NoPeaks = new IPeak[0];

		/// <summary>The chromatogram is not integrated here (no peak detection): it has no peaks.</summary>
		public IList<IPeak> Peaks => s_NoPeaks;
	}

	public partial interface IPeak
	{
		string Name { get; }
	}

	/// <summary>A channel of an injection: the name of its signal.</summary>
	public partial interface IChannel
	{
		string ChannelName { get; }
	}

	/// <summary>Something a peak is identified as (a component).</summary>
	public partial interface IPeakIdentification
	{
	}

	public partial interface IComponent : IPeakIdentification
	{
	}

	public class SignalChannel : IChannel
	{
		public SignalChannel(string channelName)
		{
			ChannelName = channelName;
		}

		public string ChannelName { get; }
	}

	/// <summary>The mass traces of an MS component; its quantification channel.</summary>
	public class ComponentTraces
	{
		public const string MsQuantitationChannel = "MS_Quantitation";

		private ComponentTraces(IComponent component)
		{
			Component = component;
			QuantificationChannel = new SignalChannel(MsQuantitationChannel);
		}

		public IComponent Component { get; }

		public IChannel QuantificationChannel { get; }

		public static ComponentTraces CreateComponentMassTraces(IComponent component)
		{
			return new ComponentTraces(component);
		}
	}

	/// <summary>An injection as the formula engine's injection category reads it, with the units of its values.</summary>
	public class ItemInjectionRecord : InjectionRecord, IReportUnitSource
	{
		private readonly Dictionary<string, string> m_Units = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public ItemInjectionRecord(IInjection item)
		{
			Item = item;
		}

		public IInjection Item { get; }

		public IDictionary<string, string> Units => m_Units;

		public string GetUnit(string variableId)
		{
			return m_Units.TryGetValue(variableId, out string unit) ? unit : null;
		}
	}

	/// <summary>Makes the sample data records of items: what the formula engine's categories read.</summary>
	public static class ReportRecords
	{
		public static SequenceRecord ToReportRecord(ISequence sequence)
		{
			return MakeRecord(sequence, sequence.Injections);
		}

		public static SequenceRecord ToReportRecord(IInjectionQueryDataItem query)
		{
			return MakeRecord(query, new InjectionQuery().Execute(query, query.DataSource));
		}

		private static SequenceRecord MakeRecord(IDataItem item, IEnumerable<IInjection> injections)
		{
			var record = new SequenceRecord { Name = item.Name, Directory = Directory(item) };
			record.Injections.AddRange(injections.Select((injection, index) => (InjectionRecord)ToReportRecord(injection, index + 1)));
			return record;
		}

		public static ItemInjectionRecord ToReportRecord(IInjection injection, int number)
		{
			var record = new ItemInjectionRecord(injection)
			{
				Number = number,
				Name = injection.Name,
				Type = injection.Type.Value.HasValue ? ((SampleType)(int)injection.Type.Value.Value).ToString() : string.Empty,
				Position = injection.Position.Value,
				InjectionVolume = injection.InjectVolume.Value ?? 0
			};
			record.Units["inj_vol"] = (injection.InjectVolume.ChromeleonType as ITypeNumeric)?.DefaultUnit;
			record.Channels.AddRange(injection.Signals.Select(s => ToReportRecord(s.Chromatogram)));
			return record;
		}

		public static ChannelRecord ToReportRecord(IChromatogram chromatogram)
		{
			var record = new ChannelRecord { ChannelName = chromatogram.Signal?.Name };
			record.Peaks.AddRange(chromatogram.Peaks.Select(p => new PeakRecord { Name = p.Name }));
			return record;
		}

		/// <summary>The folder path of an item below its data vault server, e.g. ChromeleonLocal/Data.</summary>
		private static string Directory(IDataItem item)
		{
			var names = new List<string>();
			for (IDataItem parent = item.Parent; parent != null && !(parent is IDataSourceHost); parent = parent.Parent)
			{
				names.Insert(0, parent.Name);
			}

			return string.Join("/", names);
		}
	}
}

namespace Dionex.Chromeleon.Functionality.DataItemUtilities
{
	using Dionex.Chromeleon.Data;

	public static partial class ChannelHelpers
	{
		public static bool HasMsData(this IInjection injection)
		{
			return injection.MSRawItems.Count > 0;
		}

		/// <summary>The channel of the injection's signal with that name; null when it has none.</summary>
		public static IChannel TryGetChannel(this IInjection injection, string channelName)
		{
			return injection.Signals.Any(s => string.Equals(s.Name, channelName, StringComparison.OrdinalIgnoreCase)) ? new SignalChannel(channelName) : null;
		}

		public static ISignal TryGetSignal(this IInjection injection, IChannel channel)
		{
			return injection.Signals.FirstOrDefault(s => string.Equals(s.Name, channel.ChannelName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The processing method the injection names, from its sequence; null outside a sequence.</summary>
		public static IProcessingMethod TryGetProcessingMethod(this IInjection injection)
		{
			var sequence = injection.Parent as ISequence;
			return sequence?.ProcessingMethods[injection.ProcessingMethodName.Value ?? string.Empty];
		}

		/// <summary>The component of that name quantified on the MS quantitation channel.</summary>
		public static IComponent TryGetMSPeakComponent(this IProcessingMethod method, string peakName)
		{
			return method.Components.FirstOrDefault(c => string.Equals(c.Name.Value, peakName, StringComparison.OrdinalIgnoreCase) &&
				string.Equals(c.Channel.Value, ComponentTraces.MsQuantitationChannel, StringComparison.OrdinalIgnoreCase));
		}

		public static IEnumerable<IComponent> GetComponentsOfChannel(this IEnumerable<IComponent> components, IChannel channel)
		{
			return components.Where(c => string.Equals(c.Channel.Value, channel.ChannelName, StringComparison.OrdinalIgnoreCase));
		}
	}
}
