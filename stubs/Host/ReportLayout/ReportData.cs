// Stand-in for the host's report data access (Brimerel.Luna.ReportProcessing, Dionex.Chromeleon.Data and
// the report-definition context of Dionex.Chromeleon.Evaluation.ReportCategories): plain sample data
// records that a program fills, the contexts formulas are evaluated in, and the channel/component lookups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition;
using Dionex.Common.ReportFormula;
using Dionex.Common.ReportFormula.Categories;

namespace Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess
{
	public partial class SequenceRecord
	{
		public string Name { get; set; }

		public string Directory { get; set; }

		public List<InjectionRecord> Injections { get; } = new List<InjectionRecord>();
	}

	public class InjectionRecord
	{
		public int Number { get; set; }

		public string Name { get; set; }

		public string Type { get; set; }

		public string Position { get; set; }

		public double InjectionVolume { get; set; }

		public List<ChannelRecord> Channels { get; } = new List<ChannelRecord>();
	}

	public class ChannelRecord
	{
		public string ChannelName { get; set; }

		public List<PeakRecord> Peaks { get; } = new List<PeakRecord>();
	}

	/// <summary>A peak of a chromatogram, identified as a component.</summary>
	public class PeakRecord
	{
		public string Name { get; set; }

		public double RetentionTime { get; set; }

		public double Area { get; set; }

		public double Height { get; set; }

		public double Amount { get; set; }
	}

	/// <summary>What is selected in the host when a report is evaluated.</summary>
	public interface IChromeleonDataContext
	{
		SequenceRecord Sequence { get; }

		InjectionRecord Injection { get; }

		string SelectedChannel { get; }

		string SelectedComponent { get; }
	}

	public interface IChromeleonDataEnvironment
	{
		IChromeleonDataContext CreateContext();
	}
}

namespace Dionex.Chromeleon.Data
{
	/// <summary>A component; its members are declared with the rest of the data layer (Data/Items.cs).</summary>
	public partial interface IComponent
	{
	}

	public class CustomFormula
	{
		public CustomFormula(string name, string formula, string format)
		{
			Name = name;
			Formula = formula;
			Format = format;
		}

		public string Name { get; }

		public string Formula { get; }

		public string Format { get; }
	}

	/// <summary>A report definition that keeps custom formulas, called as `formula.name`.</summary>
	public interface ICustomFormulaSource
	{
		IEnumerable<CustomFormula> CustomFormulas { get; }

		void AddCustomFormula(CustomFormula customFormula);
	}

	/// <summary>Keeps the report definitions whose custom formulas the editors offer.</summary>
	public class CustomFormulaSourceManager
	{
		public List<ICustomFormulaSource> Sources { get; } = new List<ICustomFormulaSource>();
	}

	public static partial class ProcessingMethod
	{
		public const string MsQuanChannelDisplayName = "MS Quantitation";
	}
}

namespace Dionex.Chromeleon.Functionality.DataItemUtilities
{
	using Dionex.Chromeleon.Data;

	public static partial class ChannelHelpers
	{
		/// <summary>Maps a channel's display name back to the channel name.</summary>
		public static string GetChannelName(string displayName)
		{
			return string.Equals(displayName, ProcessingMethod.MsQuanChannelDisplayName, StringComparison.OrdinalIgnoreCase) ? "MS_Quantitation" : displayName;
		}
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.Utilities
{
	using Dionex.Chromeleon.Data;

	public static partial class ProcessingMethodUtilities
	{
		/// <summary>The display name of a channel; names without one are shown as they are.</summary>
		public static string TryGetChannelLocalizedName(string channelName)
		{
			return string.Equals(channelName, "MS_Quantitation", StringComparison.OrdinalIgnoreCase) ? ProcessingMethod.MsQuanChannelDisplayName : channelName;
		}
	}
}

namespace Dionex.Chromeleon.Data.Utilities
{
	/// <summary>Lists the components of a report context's sequence, on all channels or on one.</summary>
	public static class ParameterEditorControlUtilities
	{
		public static IEnumerable<IComponent> GetComponents(IReportObject context)
		{
			return GetComponents(context, null);
		}

		public static IEnumerable<IComponent> GetComponents(IReportObject context, string channelName)
		{
			var sequence = (context as ReportDefinitionReportContext)?.Sequence;
			if (sequence == null)
			{
				return Enumerable.Empty<IComponent>();
			}

			return sequence.Injections.SelectMany(i => i.Channels)
				.Where(c => channelName == null || string.Equals(c.ChannelName, channelName, StringComparison.OrdinalIgnoreCase))
				.SelectMany(c => c.Peaks.Select(p => new { c.ChannelName, p.Name })).GroupBy(p => p.Name)
				.Select(g => (IComponent)new Component(g.Key, g.First().ChannelName));
		}

		public static void AddComponentNames(IReportObject context, ComboBox comboBox)
		{
			comboBox.Items.AddRange(GetComponents(context).Select(c => (object)c.Name.Value).ToArray());
		}

		public static void AddComponentNames(IReportObject context, string channelName, ComboBox comboBox)
		{
			comboBox.Items.AddRange(GetComponents(context, channelName).Select(c => (object)c.Name.Value).ToArray());
		}
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition
{
	public interface IReportingContextConverter
	{
		ReportingContext ConvertToReportingContext(IChromeleonDataContext dataContext);
	}

	/// <summary>The host's converter: takes the data and the selection of the data context as they are.</summary>
	public class ReportingContextConverter : IReportingContextConverter
	{
		public ReportingContext ConvertToReportingContext(IChromeleonDataContext dataContext)
		{
			return new ReportingContext(dataContext.Sequence, dataContext.Injection, dataContext.SelectedChannel, dataContext.SelectedComponent);
		}
	}

	public class ReportingContext
	{
		public ReportingContext(SequenceRecord sequence, InjectionRecord injection, string selectedChannel, string selectedComponent)
		{
			Sequence = sequence;
			Injection = injection;
			SelectedChannel = selectedChannel;
			SelectedComponent = selectedComponent;
		}

		public SequenceRecord Sequence { get; }

		public InjectionRecord Injection { get; }

		public string SelectedChannel { get; }

		public string SelectedComponent { get; }
	}

	public static class ReportingContextExtensions
	{
		/// <summary>
		/// The report context for a variable: its fixed channel and component, else the selected ones
		/// unless ignoreSelection is set.
		/// </summary>
		public static ReportDefinitionReportContext CreateReportContext(this ReportingContext context, string fixedChannel, string fixedComponent, bool ignoreSelection)
		{
			return new ReportDefinitionReportContext(context.Sequence, context.Injection,
				fixedChannel ?? (ignoreSelection ? null : context.SelectedChannel),
				fixedComponent ?? (ignoreSelection ? null : context.SelectedComponent));
		}
	}

	/// <summary>Hands each report category its data: the sequence, the injection, its channel and the component's peak on it.</summary>
	public class ReportDefinitionReportContext : IReportObject
	{
		public ReportDefinitionReportContext(SequenceRecord sequence, InjectionRecord injection, string channelName, string componentName)
		{
			Sequence = sequence;
			Injection = injection;
			ChannelName = channelName;
			ComponentName = componentName;
		}

		public SequenceRecord Sequence { get; }

		public InjectionRecord Injection { get; }

		public string ChannelName { get; }

		public string ComponentName { get; }

		public object GetCategoryObject(ReportCategory category)
		{
			ChannelRecord channel = Injection?.Channels.FirstOrDefault(c => string.Equals(c.ChannelName, ChannelName, StringComparison.OrdinalIgnoreCase));
			switch (category.Id)
			{
				case "seq":
					return Sequence;
				case "injection":
					return Injection;
				case "chm":
					return channel;
				case "peak":
					return channel?.Peaks.FirstOrDefault(p => string.Equals(p.Name, ComponentName, StringComparison.OrdinalIgnoreCase));
				default:
					return null;
			}
		}
	}
}
