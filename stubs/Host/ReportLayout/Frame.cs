// Stand-in for the host's data-presentation frame (Dionex.Chromeleon.UserInterface.VisualComponents.*,
// Dionex.Common.LogicUtil.Commands, Dionex.Chromeleon.Help) and its report-application data environment
// (Brimerel.Chromeleon.UserInterface...Evaluation.DataEnvironment): the selection a report is evaluated
// for, the property window, the commands interface, and the number formats of report cells.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;

namespace Dionex.Common.LogicUtil.Commands
{
	public enum MayExecuteResult { None, Disabled, Enabled }

	public interface IChangeCommand
	{
	}

	public class StatusChangedEventArgs : EventArgs
	{
		public StatusChangedEventArgs(string statusId)
		{
			StatusId = statusId;
		}

		public string StatusId { get; }
	}

	public interface IChangeCommandTarget
	{
		MayExecuteResult MayExecute(IChangeCommand command);

		void Execute(IChangeCommand command);

		object QueryStatus(string statusId, object parameter);

		event EventHandler<StatusChangedEventArgs> StatusChanged;
	}
}

namespace Dionex.Chromeleon.Help
{
	public enum HelpTopicId { None, PageDASRVFormula }
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow
{
	using Dionex.Common.LogicUtil.Commands;
	using Dionex.Chromeleon.Help;

	public interface IPropertyWindowContent
	{
		IChangeCommandTarget ChangeCommandTarget { get; set; }

		Control GetPage(int index);

		string GetPageName(int index);

		int NumberOfPages { get; }

		int LastActivePageIndex { get; }

		string SourceName { get; }
	}

	public interface IPropertyWindowHelp
	{
		HelpTopicId GetHelpTopicId(int index);
	}

	/// <summary>The host's property window: shows a content and tells when it is to be shown.</summary>
	public class PropertyWindowFrame
	{
		private bool m_Visible;

		public IPropertyWindowContent Content { get; set; }

		public bool Visible
		{
			get => m_Visible;
			set
			{
				m_Visible = value;
				VisibleChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler VisibleChanged;
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
	using Dionex.Common.LogicUtil.Commands;

	/// <summary>The controls a layout object gives the main window: ribbon tabs, property window content, context menu.</summary>
	public interface IPrinterLayoutObjectControls
	{
		IList<ToolStripTabItem> RibbonTabItems { get; }

		IChangeCommandTarget ChangeCommandTarget { get; set; }

		IPropertyWindowContent PropertyWindowContent { get; }

		BarItems ContextMenuItems { get; }
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
	/// <summary>Named data objects that views share.</summary>
	public class OtherData
	{
		public OtherData(object dataObject)
		{
			DataObject = dataObject;
		}

		public object DataObject { get; }
	}

	public class DataPresentationContext
	{
		private readonly Dictionary<string, OtherData> m_OtherData = new Dictionary<string, OtherData>();

		public OtherData GetOtherData(string name)
		{
			return m_OtherData.TryGetValue(name, out OtherData data) ? data : new OtherData(null);
		}

		public void SetOtherData(string name, object dataObject)
		{
			m_OtherData[name] = new OtherData(dataObject);
		}
	}

	public class DataPresentationEnvironment
	{
		public PropertyWindowFrame PropertyWindow { get; } = new PropertyWindowFrame();

		public DataPresentationContext Context { get; } = new DataPresentationContext();
	}

	/// <summary>What the frame currently shows: the sequence, its selected injection, channel and component, and the report definition.</summary>
	/// <remarks>The selection is kept in the context it was made for; the report definition rendered in that context reads it.</remarks>
	public partial class DataPresentationContextHelper
	{
		private readonly DataPresentationContext m_Context;

		public DataPresentationContextHelper() : this(new DataPresentationContext())
		{
		}

		public DataPresentationContextHelper(DataPresentationContext context)
		{
			m_Context = context;
		}

		private T Get<T>(string name) => m_Context.GetOtherData(name).DataObject is T value ? value : default(T);

		private void Set(string name, object value) => m_Context.SetOtherData(name, value);

		/// <summary>The sequence shown: sample data records, or a sequence of the data layer.</summary>
		public IReportRecordSource CurrentSequence { get => Get<IReportRecordSource>(nameof(CurrentSequence)); set => Set(nameof(CurrentSequence), value); }

		public IReportRecordSource CurrentInjectionQuery { get => Get<IReportRecordSource>(nameof(CurrentInjectionQuery)); set => Set(nameof(CurrentInjectionQuery), value); }

		public InjectionRecord CurrentInjection { get => Get<InjectionRecord>(nameof(CurrentInjection)); set => Set(nameof(CurrentInjection), value); }

		public string CurrentChannel { get => Get<string>(nameof(CurrentChannel)); set => Set(nameof(CurrentChannel), value); }

		public string CurrentComponent { get => Get<string>(nameof(CurrentComponent)); set => Set(nameof(CurrentComponent), value); }

		public object CurrentReportDefinition { get => Get<object>(nameof(CurrentReportDefinition)); set => Set(nameof(CurrentReportDefinition), value); }

		public CustomFormulaSourceManager CurrentCustomFormulaSourceManager { get => Get<CustomFormulaSourceManager>(nameof(CurrentCustomFormulaSourceManager)); set => Set(nameof(CurrentCustomFormulaSourceManager), value); }
	}

	/// <summary>A report definition: its custom formulas.</summary>
	public class ReportDefinition : ICustomFormulaSource
	{
		private readonly List<CustomFormula> m_CustomFormulas = new List<CustomFormula>();

		public IEnumerable<CustomFormula> CustomFormulas => m_CustomFormulas;

		public void AddCustomFormula(CustomFormula customFormula)
		{
			m_CustomFormulas.Add(customFormula);
		}
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	/// <summary>A channel as the navigator lists it, with the injection it was found in.</summary>
	public class ChannelData
	{
		private ChannelData(InjectionRecord injection, ChannelRecord channel)
		{
			Injection = injection;
			Channel = channel;
		}

		public InjectionRecord Injection { get; }

		public ChannelRecord Channel { get; }

		/// <summary>Each channel name once, in the order the injections of the current sequence give them.</summary>
		public static IEnumerable<ChannelData> GetChannelDataListFromAllInjections(DataPresentationContextHelper contextHelper, DataPresentationEnvironment environment)
		{
			IEnumerable<InjectionRecord> injections = contextHelper.CurrentSequence?.ToReportRecord().Injections ?? contextHelper.CurrentInjectionQuery?.ToReportRecord().Injections ?? new List<InjectionRecord>();
			return injections.SelectMany(i => i.Channels.Select(c => new ChannelData(i, c)))
				.GroupBy(d => d.Channel.ChannelName, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
		}
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas
{
	/// <summary>Hands out the sequences custom formulas can be made for when nothing is selected.</summary>
	public class CustomFormulaBroker
	{
		private readonly List<SequenceRecord> m_Sources;

		public CustomFormulaBroker(IEnumerable<SequenceRecord> sources)
		{
			m_Sources = sources.ToList();
		}

		public IEnumerable<SequenceRecord> GetSources() => m_Sources;
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
	public static class Constants
	{
		public const string GeneralFormat = "General";
	}

	public static class FormulaColumnViewModel
	{
		private static readonly string[] s_StandardFormats = { Constants.GeneralFormat, "0", "0.0", "0.00", "0.000", "0.0000", "#,##0.00", "0.00E+00", "0.00%" };

		public static List<string> GetStandardFormats(bool localized)
		{
			return s_StandardFormats.Select(f => localized ? f.ToLocalizedFormat() : f).ToList();
		}
	}

	/// <summary>
	/// Number formats are stored with '.' as decimal and ',' as group separator and shown with the
	/// current culture's separators.
	/// </summary>
	public static class NumberFormatExtensions
	{
		public static string ToLocalizedFormat(this string invariantFormat)
		{
			NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;
			return Swap(invariantFormat, ".", ",", info.NumberDecimalSeparator, info.NumberGroupSeparator);
		}

		public static string ToInvariantFormat(this string localizedFormat)
		{
			NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;
			return Swap(localizedFormat, info.NumberDecimalSeparator, info.NumberGroupSeparator, ".", ",");
		}

		/// <summary>Writes a cell value in its invariant number format with the current culture's separators.</summary>
		public static string FormatValue(this object value, string invariantFormat)
		{
			if (!(value is double number))
			{
				return Convert.ToString(value, CultureInfo.CurrentCulture);
			}

			return string.IsNullOrEmpty(invariantFormat) || invariantFormat == Constants.GeneralFormat
				? number.ToString("G", CultureInfo.CurrentCulture)
				: number.ToString(invariantFormat, CultureInfo.CurrentCulture);
		}

		private static string Swap(string format, string fromDecimal, string fromGroup, string toDecimal, string toGroup)
		{
			if (format == null || format == Constants.GeneralFormat)
			{
				return format;
			}

			var result = new StringBuilder();
			for (int i = 0; i < format.Length; i++)
			{
				if (string.CompareOrdinal(format, i, fromDecimal, 0, fromDecimal.Length) == 0)
				{
					result.Append(toDecimal);
					i += fromDecimal.Length - 1;
				}
				else if (string.CompareOrdinal(format, i, fromGroup, 0, fromGroup.Length) == 0)
				{
					result.Append(toGroup);
					i += fromGroup.Length - 1;
				}
				else
				{
					result.Append(format[i]);
				}
			}

			return result.ToString();
		}
	}
}

namespace Brimerel.Chromeleon.UserInterface.VisualComponents.ReportApplication.Evaluation
{
	/// <summary>The report application's data environment: the frame's selection and the contexts made from it.</summary>
	public class DataEnvironment : IChromeleonDataEnvironment
	{
		public DataEnvironment(DataPresentationContextHelper contextHelper, DataPresentationEnvironment environment)
		{
			ContextHelper = contextHelper;
			Environment = environment;
		}

		public DataPresentationContextHelper ContextHelper { get; }

		public DataPresentationEnvironment Environment { get; }

		public IChromeleonDataContext CreateContext()
		{
			return new DataContext((ContextHelper.CurrentSequence ?? ContextHelper.CurrentInjectionQuery)?.ToReportRecord(), ContextHelper.CurrentInjection, ContextHelper.CurrentChannel, ContextHelper.CurrentComponent);
		}

		private class DataContext : IChromeleonDataContext
		{
			public DataContext(SequenceRecord sequence, InjectionRecord injection, string channel, string component)
			{
				Sequence = sequence;
				Injection = injection;
				SelectedChannel = channel;
				SelectedComponent = component;
			}

			public SequenceRecord Sequence { get; }

			public InjectionRecord Injection { get; }

			public string SelectedChannel { get; }

			public string SelectedComponent { get; }
		}
	}
}
