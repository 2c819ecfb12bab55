/*
 * Resolves report-formula identifiers for one injection together with its channel, chromatogram,
 * peak and component. The constructor stores the injection-level objects and builds a
 * PeakReportContext from either the peak or the component. GetValue then sends each category
 * identifier to one of three places: a freshly built InjectionReportContext, a new category report
 * object, or that base peak context. Detection-parameter categories get their processing method
 * through GetProcessingMethod, and MS detection parameters are parsed from the formula arguments
 * before their report object is built.
 */
using System;
using Brimerel.Chromeleon.Sdk.Properties;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Evaluation.ReportCategories.AuditTrail;
using Dionex.Chromeleon.Evaluation.ReportCategories.CustomFormulas;
using Dionex.Chromeleon.Evaluation.ReportCategories.DetectionParameter;
using Dionex.Chromeleon.Evaluation.ReportCategories.Imported;
using Dionex.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Dionex.Chromeleon.Evaluation.ReportCategories.NonTargetedMS;
using Dionex.Chromeleon.Evaluation.ReportCategories.Peptide;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;
using Dionex.Chromeleon.Functionality.DataItemUtilities;
using Dionex.Common.ReportFormula;
using Dionex.Common.ReportFormula.Categories;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    internal class ReportDefinitionReportContext : ReportObjectBase
    {
        #region Constructors

        /// <summary>
        /// Either peak or component must be usable, because the base context is built from
        /// whichever one is present. Injection, channel and chromatogram are kept for the category
        /// branches of GetValue.
        /// </summary>
        public ReportDefinitionReportContext(IInjection injection, IChannel channel, IChromatogram chromatogram, IPeak peak, IComponent component)
        {
            m_Injection = injection;
            m_Component = component;
            m_Chromatogram = chromatogram;
            m_Channel = channel;
            CreateBaseContext(chromatogram, peak, component);
        }

        /// <summary>
        /// When peak is null, the component becomes the base context's identity, so it must
        /// implement IPeakIdentification or the cast throws InvalidCastException. Both paths hand
        /// the chromatogram to the new PeakReportContext.
        /// </summary>
        private void CreateBaseContext(IChromatogram chromatogram, IPeak peak, IComponent component)
        {
            if (peak != null)
            {
                m_BaseContext = new PeakReportContext(peak, chromatogram);
            }
            else
            {
                m_BaseContext = new PeakReportContext((IPeakIdentification)component, chromatogram);
            }
        }

        #endregion // Constructors

        #region ReportObjectBase

        /// <summary>
        /// Matching ignores case because the identifier is lowered for the switch, but the original
        /// spelling is what gets forwarded to InjectionReportContext and to the base context. Every
        /// category branch builds a new object on each call.
        /// </summary>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            switch (identifier.ToLowerInvariant())
            {
                // Injection-level categories are answered by a new InjectionReportContext over the
                // stored injection; the channel, chromatogram and peak play no part in them.
                case "gen": // General
                case "seq": // Sequence
                case "smp": // Sample
                case "injection":
                case "pgm": // Program
                case "instmeth": // Instrument Methods
                    return new InjectionReportContext(m_Injection).GetValue(identifier, arguments);
                case "cf":
                    // The custom-formulas object receives the injection's parent only when that
                    // parent is an ISequence (otherwise null), together with this context object
                    // itself.
                    return new ReportValue(new CustomFormulasReportObject(m_Injection.Parent as ISequence, null, this));

                case "qnt":
                case "procmeth": // Processing method
                case "precond":  // Precondition
                    return new InjectionReportContext(m_Injection).GetValue(identifier, arguments);
                case "det":
                    // A missing processing method is reported by returning a ReportValue that
                    // carries a FormulaEvaluationException, not by throwing.
                    IProcessingMethod procmeth = GetProcessingMethod();
                    if (procmeth == null)
                    {
                        return new ReportValue(new FormulaEvaluationException(Brimerel.Chromeleon.Sdk.Properties.Resources.ReportNoProcessingMethod));
                    }

                    // The injection type is converted to SampleType through its integer value, so
                    // the two enumerations are matched by number. A null channel yields an empty
                    // channel name.
                    return new ReportValue(new DetectionParameterReportObject(procmeth, m_Chromatogram, m_BaseContext.Peak, m_Channel == null ? String.Empty : m_Channel.ChannelName, (SampleType)(int)m_Injection.Type.Value.Value));
                case "audit":
                    // The audit trail uses the most specific object available: the peak, otherwise
                    // the chromatogram, otherwise the injection.
                    if (m_BaseContext.Peak != null)
                    {
                        return new ReportValue(new AuditTrailReportObject(m_BaseContext.Peak));
                    }

                    if (m_Chromatogram != null)
                    {
                        return new ReportValue(new AuditTrailReportObject(m_Chromatogram));
                    }

                    return new ReportValue(new AuditTrailReportObject(m_Injection));
                case "ms": // Mass Spectrometry
                    return new ReportValue(new MassSpectrometryReportObject(m_Injection, m_Chromatogram, m_BaseContext.Peak));
                case "msdet":
                case "msDet":
                    return CreateMsDetectionParameterReportObject(arguments);
                case "peak_imported":
                    return new ReportValue(new ImportedPeakReportObject(m_BaseContext.Peak));
                case "chm_imported":
                    return new ReportValue(new ImportedChromatogramReportObject(m_Chromatogram));
                case "peptide":
                    return new ReportValue(new PeptideReportObject(m_Chromatogram, m_Component));
                case "nontargetedms":
                    return new ReportValue(new NonTargetedMSReportObject(m_Injection));
                default:
                    // Any identifier not listed above falls through to the PeakReportContext built
                    // in the constructor.
                    return m_BaseContext.GetValue(identifier, arguments);
            }
        }

        /// <summary>
        /// Taken unchanged from the base peak context.
        /// </summary>
        public override IReportObjectDescription Description
        {
            get { return m_BaseContext.Description; }
        }

        #endregion // ReportObjectBase

        #region private methods

        /// <summary>
        /// May return null. The det branch turns null into an error value, while the msdet path
        /// passes null straight on to its report object.
        /// </summary>
        private IProcessingMethod GetProcessingMethod()
        {
            IProcessingMethod procmeth = m_Injection.TryGetProcessingMethod();

            // if we don't get a processing method from the injection, try the ProcMeth
            // of the injection in case it contains a ref to a processing method
            if (procmeth == null && !(m_Injection.Parent is ISequence))
            {
                procmeth = m_Injection.ProcessingMethod;
            }

            return procmeth;
        }

        /// <summary>
        /// Takes zero, two or three arguments: a component name, a mode string and, when there are
        /// three, a numeric point type.
        /// </summary>
        private ReportValue CreateMsDetectionParameterReportObject(IReportVariableArguments arguments) 
        {
            if (arguments.Count > 3 || arguments.Count == 1)
            {
                ReportUtilities.Error(Resources.ReportWrongNuberArguments);
            }

            if(arguments.Count > 0)
            {
                if(!arguments[0].IsString) ReportUtilities.Error(string.Format(Resources.ReportWrongNuberArguments,0,arguments[0].Type));
                if(!arguments[1].IsString) ReportUtilities.Error(string.Format(Resources.ReportWrongNuberArguments,1,arguments[1].Type));
                if(arguments.Count == 3 && !arguments[2].IsNumeric) ReportUtilities.Error(string.Format(Resources.ReportWrongNuberArguments,2,arguments[2].Type));             
            }

            IComponent component;
            string componentName;
            // Stays -1 unless the arguments pick a point type. Two arguments with mode "Quan" give
            // 0, and three arguments with mode "Conf" give the third argument cast to int.
            // Example: ("Selected", "Conf", 3) gives 3, ("X", "Quan") gives 0, and ("X", "Conf")
            // keeps -1.
            int massSpectrumPointType = -1;
            

            if(arguments.Count == 0)
            {
                component = null;
                componentName = string.Empty;
            }
            else 
            {
                // Quotes are stripped before the comparison below, and this unquoted name is also
                // what gets passed to the report object.
                componentName = StringHelper.Unquote(arguments[0].StringValue);

                if(arguments.Count == 3)
                {
                    if(string.Equals(arguments[1].StringValue,"Conf",StringComparison.InvariantCultureIgnoreCase))
                    {
                        massSpectrumPointType = (int) arguments[2].NumericValue;
                    }
                }
                else if(string.Equals(arguments[1].StringValue,"Quan",StringComparison.InvariantCultureIgnoreCase))
                {
                    massSpectrumPointType = 0;
                }

                // Only the name Selected, in any case, binds the context's stored component. Any
                // other name leaves component null, so just componentName is passed for it.
                if(string.Equals(componentName,"Selected",StringComparison.InvariantCultureIgnoreCase))
                {
                    component = m_Component;
                }
                else
                {
                    component = null;
                }
            }

            // Falls back to SampleType.Unknown (a sample) when there is no injection. A null channel
            // maps to an empty channel name, as in the det branch.
            SampleType sampleType = m_Injection != null ? (SampleType)(int)m_Injection.Type.Value.Value : SampleType.Unknown;
            IProcessingMethod procmeth = GetProcessingMethod();

            return new ReportValue(new MsDetectionParameterReportObject(procmeth, m_Chromatogram, m_BaseContext.Peak, component, componentName, massSpectrumPointType, m_Channel == null ? String.Empty : m_Channel.ChannelName, sampleType));
        }

        #endregion // private methods

        #region Data

        private IInjection m_Injection;
        private IComponent m_Component;
        private IChromatogram m_Chromatogram;
        private IChannel m_Channel;
        private PeakReportContext m_BaseContext;
        #endregion // Data
    }
}
