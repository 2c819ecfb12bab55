using System;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Members of the data items whose own code needs a part of the SDK that a later issue brings into the build
	/// (raw data: RAW_DATA, issue 8; instrument methods: INSTRUMENT_METHODS, issue 9; reports and formulas: REPORTS,
	/// issue 10; instruments: INSTRUMENTS, issue 12). Until the part's symbol is defined in the project file, the
	/// member stands here and says which part it waits for; once it is defined, the item's own code is built and this
	/// file builds nothing of that part.
	/// </summary>
	internal static class NotInBuild
	{
		internal static NotSupportedException Part(int issue)
		{
			return new NotSupportedException(string.Format("This needs the part of the SDK that issue {0} brings into the build.", issue));
		}
	}

#if !REPORTS
	internal partial class Sequence
	{
		public IElectronicReportCreationResult CreateElectronicReport(IReportTemplate reportTemplate, string channel, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToFreezeDelegate)
		{
			throw NotInBuild.Part(10);
		}

		public IReportValue Evaluate(string formula, IEvaluationContext context) { throw NotInBuild.Part(10); }

		public IReportValue Evaluate(string formula) { throw NotInBuild.Part(10); }

		public IReportValue Evaluate(string formula, ParserLocalization parserLocalization) { throw NotInBuild.Part(10); }

		public IReportValue Evaluate(string formula, IEvaluationContext context, ParserLocalization parserLocalization) { throw NotInBuild.Part(10); }
	}

	internal partial class Injection
	{
		public IReportValue Evaluate(string formula, IEvaluationContext context) { throw NotInBuild.Part(10); }

		public IReportValue Evaluate(string formula) { throw NotInBuild.Part(10); }

		public IReportValue Evaluate(string formula, ParserLocalization parserLocalization) { throw NotInBuild.Part(10); }

		public IReportValue Evaluate(string formula, IEvaluationContext context, ParserLocalization parserLocalization) { throw NotInBuild.Part(10); }
	}
#endif
}

#if !REPORTS
namespace Brimerel.Chromeleon.Sdk.Utilities
{
	/// <summary>
	/// Without the reports part (issue 10) the spreadsheet component is not loaded, so there is no side-by-side
	/// activation scope to enter: the action runs as it is (Utilities/ReportingExtensions.cs is built with issue 10).
	/// </summary>
	static class ReportingExtensions
	{
		public static void PerformSideBySideAction(Action invoker)
		{
			invoker();
		}
	}
}
#endif
