// Stand-in for the host's report formula evaluation over data items (Dionex.Common.ReportFormula's
// ReportValue, ReportObjectBase and ComputeResult; Dionex.Chromeleon.Evaluation.ReportCategories.ReportContext
// and the other report-object namespaces): the one formula engine of ReportLayout/ReportFormula.cs, whose
// categories read the sample data records, evaluated on records made from the data layer's items
// (ReportRecords.cs) with the value's type and unit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess;
using Dionex.Common.ReportFormula.Categories;

namespace Dionex.Common.ReportFormula
{
	public partial class ReportFormula
	{
		/// <summary>A formula written with the given separators; a text that doesn't parse is kept as it is and gives its error when computed.</summary>
		public ReportFormula(IParserLocalization localization, string text)
			: this(TryToInvariant(text, localization))
		{
		}

		private static string TryToInvariant(string text, IParserLocalization localization)
		{
			try
			{
				return ToInvariant(text, localization ?? new InvariantParserLocalization());
			}
			catch (FormulaEvaluationException)
			{
				return text;
			}
		}

		/// <summary>Evaluates the formula on the report object; an error gives an error value. A single variable call carries the unit its data gives.</summary>
		public ReportValue ComputeResult(IReportObject context)
		{
			try
			{
				FormulaNode node = Parse(InvariantText, new InvariantParserLocalization());
				object result = node.Evaluate(context, context as Dionex.Chromeleon.Data.ICustomFormulaSource, 0);
				string unit = null;
				if (node is VariableCall call && call.Description != null)
				{
					unit = (context?.GetCategoryObject(call.Description.Category) as IReportUnitSource)?.GetUnit(call.VariableId);
				}

				return new ReportValue(result, unit);
			}
			catch (FormulaEvaluationException error)
			{
				return new ReportValue(error);
			}
		}
	}

	/// <summary>Data that knows the unit of some of its variables.</summary>
	public interface IReportUnitSource
	{
		string GetUnit(string variableId);
	}

	/// <summary>The result of a formula: a number, text, time, boolean, an error or a report object.</summary>
	public class ReportValue
	{
		private readonly object m_Value;

		public ReportValue(object value)
		{
			switch (value)
			{
				case ReportValue other:
					m_Value = other.m_Value;
					Unit = other.Unit;
					break;
				case Exception error:
					m_Value = error;
					break;
				case string _:
				case DateTime _:
				case bool _:
				case ReportObjectBase _:
				case null:
					m_Value = value;
					break;
				default:
					m_Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
					break;
			}
		}

		public ReportValue(object value, string unit) : this(value)
		{
			Unit = string.IsNullOrEmpty(unit) ? null : unit;
		}

		public string Unit { get; }

		public bool IsNumeric => m_Value is double;

		public bool IsString => m_Value is string;

		public bool IsTime => m_Value is DateTime;

		public bool IsBoolean => m_Value is bool;

		public bool IsError => m_Value is Exception;

		public bool IsReportObject => m_Value is ReportObjectBase;

		public object Value => m_Value;

		public double NumericValue => IsNumeric ? (double)m_Value : throw Mismatch("numeric");

		public string StringValue => IsString ? (string)m_Value : throw Mismatch("string");

		public DateTime TimeValue => IsTime ? (DateTime)m_Value : throw Mismatch("time");

		public bool BooleanValue => IsBoolean ? (bool)m_Value : throw Mismatch("boolean");

		public ReportObjectBase ReportObjectValue => IsReportObject ? (ReportObjectBase)m_Value : throw Mismatch("report object");

		/// <summary>The error of an error value; null for any other value.</summary>
		public Exception ErrorValue => m_Value as Exception;

		public string Type => IsNumeric ? "numeric" : IsString ? "string" : IsTime ? "time" : IsBoolean ? "boolean" : IsError ? "error" : IsReportObject ? "report object" : "empty";

		/// <summary>Reading a value of another type throws: an error value its own error, any other a type mismatch.</summary>
		private FormulaEvaluationException Mismatch(string wanted)
		{
			if (m_Value is Exception error)
			{
				return error as FormulaEvaluationException ?? new FormulaEvaluationException(error.Message);
			}

			return new FormulaEvaluationException($"The value is {Type}, not {wanted}.");
		}

		public override string ToString()
		{
			string text;
			switch (m_Value)
			{
				case double number:
					text = number.ToString("G", CultureInfo.InvariantCulture);
					break;
				case DateTime time:
					text = time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
					break;
				case Exception error:
					return error.Message;
				case null:
					return string.Empty;
				default:
					text = Convert.ToString(m_Value, CultureInfo.InvariantCulture);
					break;
			}

			return Unit == null ? text : text + " " + Unit;
		}
	}

	public interface IReportObjectDescription
	{
		string Name { get; }
	}

	public class ReportObjectDescription : IReportObjectDescription
	{
		public ReportObjectDescription(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public interface IReportVariableArguments
	{
		int Count { get; }

		ReportValue this[int index] { get; }
	}

	public class ReportVariableArguments : IReportVariableArguments
	{
		public static readonly ReportVariableArguments None = new ReportVariableArguments(new ReportValue[0]);

		private readonly IList<ReportValue> m_Values;

		public ReportVariableArguments(IList<ReportValue> values)
		{
			m_Values = values;
		}

		public int Count => m_Values.Count;

		public ReportValue this[int index] => m_Values[index];
	}

	/// <summary>
	/// A report object answers identifiers with values: a root context answers a category id with the
	/// category's report object, which answers its variables. The formula engine asks it for the data of a category.
	/// </summary>
	public abstract class ReportObjectBase : IReportObject
	{
		public abstract ReportValue GetValue(string identifier, IReportVariableArguments arguments);

		public abstract IReportObjectDescription Description { get; }

		public virtual ReportValue GetDefaultValue()
		{
			return new ReportValue(new FormulaEvaluationException($"{Description?.Name} has no default value."));
		}

		/// <summary>The data the category's variables read; null for an object that is no category.</summary>
		protected internal virtual object CategoryData => null;

		public object GetCategoryObject(ReportCategory category)
		{
			ReportValue value = GetValue(category.Id, ReportVariableArguments.None);
			if (value.IsError)
			{
				throw value.ErrorValue as FormulaEvaluationException ?? new FormulaEvaluationException(value.ErrorValue.Message);
			}

			return value.IsReportObject ? value.ReportObjectValue.CategoryData : null;
		}

		protected static ReportValue Error(string message)
		{
			return new ReportValue(new FormulaEvaluationException(message));
		}
	}

	/// <summary>A category with its data: answers the category's variables.</summary>
	public class CategoryReportObject : ReportObjectBase
	{
		private readonly ReportCategory m_Category;
		private readonly object m_Data;

		public CategoryReportObject(ReportCategory category, object data)
		{
			m_Category = category;
			m_Data = data;
		}

		public override IReportObjectDescription Description => new ReportObjectDescription(m_Category.Name);

		protected internal override object CategoryData => m_Data;

		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			IReportVariableDescription variable = m_Category.FindVariable(identifier);
			if (variable == null)
			{
				return Error($"Unknown variable '{m_Category.Prefix}.{identifier}'.");
			}

			var values = new object[variable.Parameters.Count];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = i < arguments.Count ? arguments[i].Value : variable.Parameters[i].DefaultValue;
			}

			try
			{
				return new ReportValue(variable.Evaluate(m_Data, values), (m_Data as IReportUnitSource)?.GetUnit(identifier));
			}
			catch (FormulaEvaluationException error)
			{
				return new ReportValue(error);
			}
		}

		/// <summary>The category's first variable.</summary>
		public override ReportValue GetDefaultValue()
		{
			return GetValue(m_Category.Variables.First().Id, ReportVariableArguments.None);
		}
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.Utilities
{
	using Dionex.Common.ReportFormula;

	public static class ReportUtilities
	{
		/// <summary>An error value with the message.</summary>
		public static ReportValue Error(string message)
		{
			return new ReportValue(new FormulaEvaluationException(message));
		}
	}

	public static class StringHelper
	{
		/// <summary>The text without the double quotes around it.</summary>
		public static string Unquote(string text)
		{
			return text != null && text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
		}
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.ReportContext
{
	using Dionex.Chromeleon.Data;
	using Dionex.Common.ReportFormula;
	using Dionex.Chromeleon.Evaluation.ReportCategories.Chromatogram;
	using Dionex.Chromeleon.Evaluation.ReportCategories.Component;
	using InjectionCategory = Dionex.Chromeleon.Evaluation.ReportCategories.Injection.InjectionReportCategory;
	using SequenceCategory = Dionex.Chromeleon.Evaluation.ReportCategories.Sequence.SequenceReportCategory;

	/// <summary>Evaluates formulas on a sequence: its `seq` variables.</summary>
	public class SequenceReportContext : ReportObjectBase
	{
		private readonly ISequence m_Sequence;

		public SequenceReportContext(ISequence sequence)
		{
			m_Sequence = sequence;
		}

		public override IReportObjectDescription Description => new ReportObjectDescription("Sequence " + m_Sequence.Name);

		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			if (string.Equals(identifier, SequenceCategory.NeutralInstance.Id, StringComparison.OrdinalIgnoreCase))
			{
				return new ReportValue(new CategoryReportObject(SequenceCategory.NeutralInstance, ReportRecords.ToReportRecord(m_Sequence)));
			}

			return Error($"'{identifier}' is not available for a sequence.");
		}
	}

	/// <summary>Evaluates formulas on an injection: its `inj` variables and those of its sequence.</summary>
	public class InjectionReportContext : ReportObjectBase
	{
		private readonly IInjection m_Injection;

		public InjectionReportContext(IInjection injection)
		{
			m_Injection = injection;
		}

		public override IReportObjectDescription Description => new ReportObjectDescription("Injection " + m_Injection.Name);

		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			var sequence = m_Injection.Parent as ISequence;
			if (string.Equals(identifier, InjectionCategory.NeutralInstance.Id, StringComparison.OrdinalIgnoreCase))
			{
				var record = sequence != null
					? ReportRecords.ToReportRecord(sequence).Injections.First(i => ((ItemInjectionRecord)i).Item == m_Injection)
					: ReportRecords.ToReportRecord(m_Injection, 1);
				return new ReportValue(new CategoryReportObject(InjectionCategory.NeutralInstance, record));
			}

			if (string.Equals(identifier, SequenceCategory.NeutralInstance.Id, StringComparison.OrdinalIgnoreCase))
			{
				return sequence != null
					? new ReportValue(new CategoryReportObject(SequenceCategory.NeutralInstance, ReportRecords.ToReportRecord(sequence)))
					: Error($"Injection {m_Injection.Name} is in no sequence.");
			}

			return Error($"'{identifier}' is not available for an injection.");
		}
	}

	/// <summary>Evaluates the chromatogram and peak variables on a chromatogram and its peak (or the component identified on it).</summary>
	public class PeakReportContext : ReportObjectBase
	{
		private readonly IChromatogram m_Chromatogram;
		private readonly IPeakIdentification m_Identification;

		public PeakReportContext(IPeak peak, IChromatogram chromatogram)
		{
			Peak = peak;
			m_Chromatogram = chromatogram;
		}

		public PeakReportContext(IPeakIdentification identification, IChromatogram chromatogram)
		{
			m_Identification = identification;
			m_Chromatogram = chromatogram;
		}

		public IPeak Peak { get; }

		public override IReportObjectDescription Description => new ReportObjectDescription("Peak");

		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			if (m_Chromatogram == null)
			{
				return Error($"'{identifier}' needs a chromatogram, and there is none in this context.");
			}

			ChannelRecord channel = ReportRecords.ToReportRecord(m_Chromatogram);
			if (string.Equals(identifier, ChromatogramReportCategory.NeutralInstance.Id, StringComparison.OrdinalIgnoreCase))
			{
				return new ReportValue(new CategoryReportObject(ChromatogramReportCategory.NeutralInstance, channel));
			}

			if (string.Equals(identifier, ComponentReportCategory.NeutralInstance.Id, StringComparison.OrdinalIgnoreCase))
			{
				string name = Peak?.Name ?? (m_Identification as IComponent)?.Name.Value;
				PeakRecord peak = channel.Peaks.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
				return peak != null ? new ReportValue(new CategoryReportObject(ComponentReportCategory.NeutralInstance, peak)) : Error("There is no peak in this context.");
			}

			return Error($"Unknown category '{identifier}'.");
		}
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.Utilities
{
	using Dionex.Common.ReportFormula;

	/// <summary>
	/// A report object of a category that the formula engine doesn't offer (its parser refuses the
	/// category's prefix): it answers every variable with an error.
	/// </summary>
	public abstract class UnavailableReportObject : ReportObjectBase
	{
		private readonly string m_Category;

		protected UnavailableReportObject(string category)
		{
			m_Category = category;
		}

		public override IReportObjectDescription Description => new ReportObjectDescription(m_Category);

		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			return Error($"The {m_Category} variables are not offered by this formula engine ('{identifier}').");
		}
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.CustomFormulas
{
	using Dionex.Chromeleon.Data;
	using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;
	using Dionex.Common.ReportFormula;

	public class CustomFormulasReportObject : UnavailableReportObject
	{
		public CustomFormulasReportObject(ISequence sequence, ICustomFormulaSource source, ReportObjectBase context) : base("custom formula") { }
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.DetectionParameter
{
	using Dionex.Chromeleon.Data;
	using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;

	public class DetectionParameterReportObject : UnavailableReportObject
	{
		public DetectionParameterReportObject(IProcessingMethod method, IChromatogram chromatogram, IPeak peak, string channelName, SampleType sampleType) : base("detection parameter") { }
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
	using Dionex.Chromeleon.Data;
	using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;

	public class AuditTrailReportObject : UnavailableReportObject
	{
		public AuditTrailReportObject(IPeak peak) : base("audit trail") { }

		public AuditTrailReportObject(IChromatogram chromatogram) : base("audit trail") { }

		public AuditTrailReportObject(IInjection injection) : base("audit trail") { }
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
	using Dionex.Chromeleon.Data;
	using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;

	public class MassSpectrometryReportObject : UnavailableReportObject
	{
		public MassSpectrometryReportObject(IInjection injection, IChromatogram chromatogram, IPeak peak) : base("mass spectrometry") { }
	}

	public class MsDetectionParameterReportObject : UnavailableReportObject
	{
		public MsDetectionParameterReportObject(IProcessingMethod method, IChromatogram chromatogram, IPeak peak, IComponent component, string componentName,
			int massSpectrumPointType, string channelName, SampleType sampleType) : base("MS detection parameter") { }
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.Imported
{
	using Dionex.Chromeleon.Data;
	using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;

	public class ImportedPeakReportObject : UnavailableReportObject
	{
		public ImportedPeakReportObject(IPeak peak) : base("imported peak") { }
	}

	public class ImportedChromatogramReportObject : UnavailableReportObject
	{
		public ImportedChromatogramReportObject(IChromatogram chromatogram) : base("imported chromatogram") { }
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.Peptide
{
	using Dionex.Chromeleon.Data;
	using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;

	public class PeptideReportObject : UnavailableReportObject
	{
		public PeptideReportObject(IChromatogram chromatogram, IComponent component) : base("peptide") { }
	}
}

namespace Dionex.Chromeleon.Evaluation.ReportCategories.NonTargetedMS
{
	using Dionex.Chromeleon.Data;
	using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;

	public class NonTargetedMSReportObject : UnavailableReportObject
	{
		public NonTargetedMSReportObject(IInjection injection) : base("non-targeted MS") { }
	}
}
