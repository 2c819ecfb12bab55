// Stand-in for the host's report categories (Dionex.Common.ReportFormula.Categories and
// Dionex.Chromeleon.Evaluation.ReportCategories.*): the sequence, injection, chromatogram and
// component variables a formula can call, each read from the plain sample data records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess;
using Dionex.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Dionex.Chromeleon.Evaluation.ReportCategories.Component;
using Dionex.Chromeleon.Evaluation.ReportCategories.Injection;
using Dionex.Chromeleon.Evaluation.ReportCategories.Sequence;

namespace Dionex.Common.ReportFormula.Categories
{
	public class ReportParameterDescription
	{
		public ReportParameterDescription(string name, object defaultValue)
		{
			Name = name;
			DefaultValue = defaultValue;
		}

		public string Name { get; }

		public object DefaultValue { get; }
	}

	public interface IReportVariableDescription
	{
		string Id { get; }

		string Name { get; }

		string DefaultFormat { get; }

		ReportCategory Category { get; }

		IList<ReportParameterDescription> Parameters { get; }

		object Evaluate(object data, object[] arguments);
	}

	/// <summary>A group of report variables that read one kind of data object, called as `prefix.variable`.</summary>
	public abstract class ReportCategory
	{
		private readonly List<IReportVariableDescription> m_Variables = new List<IReportVariableDescription>();

		protected ReportCategory(string id, string prefix, string name, bool requiresChannel, bool requiresComponent)
		{
			Id = id;
			Prefix = prefix;
			Name = name;
			RequiresChannel = requiresChannel;
			RequiresComponent = requiresComponent;
		}

		public string Id { get; }

		public string Prefix { get; }

		public string Name { get; }

		public bool RequiresChannel { get; }

		public bool RequiresComponent { get; }

		public IEnumerable<IReportVariableDescription> Variables => m_Variables;

		public static IEnumerable<ReportCategory> All => new ReportCategory[]
		{
			SequenceReportCategory.NeutralInstance, InjectionReportCategory.NeutralInstance,
			ChromatogramReportCategory.NeutralInstance, ComponentReportCategory.NeutralInstance
		};

		/// <summary>The category with this id or formula prefix, or null.</summary>
		public static ReportCategory Find(string idOrPrefix)
		{
			return All.FirstOrDefault(c => string.Equals(c.Id, idOrPrefix, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Prefix, idOrPrefix, StringComparison.OrdinalIgnoreCase));
		}

		public IReportVariableDescription FindVariable(string id)
		{
			return m_Variables.FirstOrDefault(v => string.Equals(v.Id, id, StringComparison.OrdinalIgnoreCase));
		}

		protected void Add<T>(string id, string name, string defaultFormat, Func<T, object[], object> evaluate, params ReportParameterDescription[] parameters)
		{
			m_Variables.Add(new ReportVariableDescription<T>(this, id, name, defaultFormat, evaluate, parameters));
		}

		protected static double Number(object value) => Convert.ToDouble(value, CultureInfo.InvariantCulture);

		private class ReportVariableDescription<T> : IReportVariableDescription
		{
			private readonly Func<T, object[], object> m_Evaluate;

			public ReportVariableDescription(ReportCategory category, string id, string name, string defaultFormat, Func<T, object[], object> evaluate, ReportParameterDescription[] parameters)
			{
				Category = category;
				Id = id;
				Name = name;
				DefaultFormat = defaultFormat;
				m_Evaluate = evaluate;
				Parameters = parameters;
			}

			public string Id { get; }

			public string Name { get; }

			public string DefaultFormat { get; }

			public ReportCategory Category { get; }

			public IList<ReportParameterDescription> Parameters { get; }

			public object Evaluate(object data, object[] arguments) => m_Evaluate((T)data, arguments);
		}
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.Sequence
{
	using Dionex.Common.ReportFormula.Categories;

	public class SequenceReportCategory : ReportCategory
	{
		public static readonly SequenceReportCategory NeutralInstance = new SequenceReportCategory();

		private SequenceReportCategory() : base("seq", "seq", "Sequence", false, false)
		{
			Add<SequenceRecord>("name", "Sequence Name", null, (s, a) => s.Name);
			Add<SequenceRecord>("directory", "Directory", null, (s, a) => s.Directory);
			Add<SequenceRecord>("num_injections", "Number of Injections", "0",
				(s, a) => (double)s.Injections.Count(i => string.IsNullOrEmpty((string)a[0]) || string.Equals(i.Type, (string)a[0], StringComparison.OrdinalIgnoreCase)),
				new ReportParameterDescription("Injection Type", string.Empty));
		}
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.Injection
{
	using Dionex.Common.ReportFormula.Categories;

	public class InjectionReportCategory : ReportCategory
	{
		public static readonly InjectionReportCategory NeutralInstance = new InjectionReportCategory();

		private InjectionReportCategory() : base("injection", "inj", "Injection", false, false)
		{
			Add<InjectionRecord>("number", "Injection Number", "0", (i, a) => (double)i.Number);
			Add<InjectionRecord>("name", "Injection Name", null, (i, a) => i.Name);
			Add<InjectionRecord>("type", "Injection Type", null, (i, a) => i.Type);
			Add<InjectionRecord>("position", "Position", null, (i, a) => i.Position);
			Add<InjectionRecord>("inj_vol", "Injection Volume", "0.0", (i, a) => i.InjectionVolume);
		}
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
	using Dionex.Common.ReportFormula.Categories;

	public class ChromatogramReportCategory : ReportCategory
	{
		public static readonly ChromatogramReportCategory NeutralInstance = new ChromatogramReportCategory();

		private ChromatogramReportCategory() : base("chm", "chm", "Chromatogram", true, false)
		{
			Add<ChannelRecord>("channel", "Channel Name", null, (c, a) => c.ChannelName);
			Add<ChannelRecord>("num_peaks", "Number of Peaks", "0", (c, a) => (double)c.Peaks.Count(p => p.Area >= Number(a[0])),
				new ReportParameterDescription("Minimum Area", 0.0));
			Add<ChannelRecord>("total_area", "Total Area", "0.000", (c, a) => c.Peaks.Sum(p => p.Area));
		}
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.Component
{
	using Dionex.Common.ReportFormula.Categories;

	public class ComponentReportCategory : ReportCategory
	{
		public static readonly ComponentReportCategory NeutralInstance = new ComponentReportCategory();

		private ComponentReportCategory() : base("peak", "peak", "Component", true, true)
		{
			Add<PeakRecord>("name", "Component Name", null, (p, a) => p.Name);
			Add<PeakRecord>("retention_time", "Retention Time", "0.000", (p, a) => p.RetentionTime);
			Add<PeakRecord>("area", "Area", "0.000", (p, a) => p.Area);
			Add<PeakRecord>("height", "Height", "0.000", (p, a) => p.Height);
			Add<PeakRecord>("amount", "Amount", "0.0000", (p, a) => p.Amount);
		}
	}
}
