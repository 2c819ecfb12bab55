/*
 * Lets a type expose its current report object to callers.
 */
using Dionex.Common.ReportFormula;

namespace Brimerel.Chromeleon.ReportVariablesView
{
	public interface IProvideReportContext
	{
		IReportObject ReportContext { get; }
	}
}
