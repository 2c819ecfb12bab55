/*
 * Two helpers for the report-formula layer: one maps the SDK's ParserLocalization setting to a
 * parser localization object, and the other runs a callback inside a
 * FormulaOneSideBySideActivationContextScope.
 */
using System;
using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;
using Dionex.Common.ReportFormula;
using Dionex.Common.Controls.SpreadsheetControl;
using Brimerel.Chromeleon.Sdk.Interfaces;
using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    static class ReportingExtensions
    {
        /// <summary>
        /// Invariant and CurrentThread are the only accepted values. Any other value, including an
        /// undefined integer cast to the enum, throws ArgumentOutOfRangeException.
        /// </summary>
        public static IParserLocalization CreateLocalizationContext(this ParserLocalization localization)
        {
            switch (localization)
            {
                case ParserLocalization.Invariant:
                    return new InvariantParserLocalization();
                case ParserLocalization.CurrentThread:
                    return ReportFormula.CreateCurrentThreadParserLocalization();
                default:
                    throw new ArgumentOutOfRangeException("localization");
            }
        }

        public static void PerformSideBySideAction(Action invoker)
        {
            // The using block disposes the scope whether invoker returns or throws, and any
            // exception from invoker reaches the caller.
            using (new FormulaOneSideBySideActivationContextScope())
            {
                invoker();
            }
        }
    }
}
