// Stand-in for the host's text reports (Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports)
// and its instrument-method report: sections of name/value lines, the method's script with a time
// column, and the formatted plug-in data blocks.
namespace Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports
{
    using System;
    using System.IO;

    public class TextReportSettings
    {
        public string SectionPrefix { get; set; }
        public string SectionSuffix { get; set; }
        public int IndentOffset { get; set; }
        public bool Localize { get; set; }
        public string NameValueSeparator { get; set; }
    }

    /// <summary>A report that writes itself through a <see cref="TextReportWriter"/>.</summary>
    public interface ITextReport
    {
        void Write(TextReportWriter writer);
    }

    public sealed class TextReportWriter
    {
        private readonly TextWriter m_Writer;

        private TextReportWriter(TextWriter writer, TextReportSettings settings)
        {
            m_Writer = writer;
            Settings = settings;
        }

        public TextReportSettings Settings { get; private set; }

        public static void WriteReport(TextWriter writer, TextReportSettings settings, ITextReport report)
        {
            if (writer == null || settings == null || report == null) throw new ArgumentNullException();
            report.Write(new TextReportWriter(writer, settings));
            writer.Flush();
        }

        public void Section(string title)
        {
            m_Writer.WriteLine(Settings.SectionPrefix + title + Settings.SectionSuffix);
        }

        public void Line(int level, string text)
        {
            m_Writer.WriteLine(new string(' ', level * Settings.IndentOffset) + text);
        }

        public void NameValue(int level, string name, string value)
        {
            Line(level, name + Settings.NameValueSeparator + value);
        }
    }
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Dionex.Chromeleon.InstrumentMethod.Implementation;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces.FormattedData;

    [Flags]
    public enum InstrumentMethodReportComponents
    {
        Overview = 1,
        Script = 2,
        OtherDataBlocks = 4,
    }

    public class InstrumentMethodReportSettings
    {
        public InstrumentMethodReportComponents Components { get; set; }
        public int TimeColumnWidth { get; set; }
        public string ScriptCommentPrefix { get; set; }
    }

    public class InstrumentMethodReport : ITextReport
    {
        private readonly string m_Name;
        private readonly string m_Instrument;
        private readonly IMethod m_Method;
        private readonly InstrumentMethodReportSettings m_Settings;

        public InstrumentMethodReport(Dionex.Chromeleon.Data.IInstrumentMethod instrumentMethod, InstrumentMethodReportSettings settings)
            : this(instrumentMethod.Name, instrumentMethod.Instrument, instrumentMethod.Method, settings)
        {
        }

        public InstrumentMethodReport(string name, string instrument, IMethod method, InstrumentMethodReportSettings settings)
        {
            m_Name = name;
            m_Instrument = instrument;
            m_Method = method;
            m_Settings = settings;
        }

        public void Write(TextReportWriter writer)
        {
            if ((m_Settings.Components & InstrumentMethodReportComponents.Overview) != 0)
            {
                writer.Section("Overview");
                writer.NameValue(1, "Name", m_Name);
                writer.NameValue(1, "Instrument", m_Instrument);
                writer.NameValue(1, "Method type", m_Method.Type.ToString());
                writer.NameValue(1, "Stages", m_Method.Children.Count.ToString(CultureInfo.InvariantCulture));
                writer.NameValue(1, "Data blocks", m_Method.MethodData.Count().ToString(CultureInfo.InvariantCulture));
            }
            if ((m_Settings.Components & InstrumentMethodReportComponents.Script) != 0)
            {
                writer.Section("Script");
                foreach (var stage in m_Method.Children.OfType<IStageNode>())
                {
                    writer.Line(1, stage.DisplayName);
                    foreach (var timeStep in stage.Children.OfType<ITimeStepNode>())
                    {
                        var time = timeStep.DisplayName;
                        foreach (var step in timeStep.Children)
                        {
                            WriteStep(writer, step, time, 0);
                            time = string.Empty;
                        }
                    }
                }
            }
            if ((m_Settings.Components & InstrumentMethodReportComponents.OtherDataBlocks) != 0)
            {
                foreach (var block in m_Method.MethodData.OfType<IFormattableMethodDataBlock>())
                {
                    writer.Section(block.TypeLongDisplayName);
                    foreach (var element in XElement.Parse(block.FormattedXmlData).DescendantsAndSelf())
                    {
                        foreach (var attribute in element.Attributes()) writer.NameValue(1, attribute.Name.LocalName, attribute.Value);
                        if (!element.HasElements && element.Parent != null) writer.NameValue(1, element.Name.LocalName, element.Value);
                    }
                }
            }
        }

        private void WriteStep(TextReportWriter writer, ISyntaxNode step, string time, int depth)
        {
            var indent = new string(' ', depth * writer.Settings.IndentOffset);
            var column = time.PadRight(m_Settings.TimeColumnWidth);
            writer.Line(2, column + indent + (step is ICommentNode ? m_Settings.ScriptCommentPrefix + step.Comment : step.DisplayName));
            if (!(step is ICommentNode) && step.Comment.Length > 0)
            {
                writer.Line(2, new string(' ', column.Length) + indent + m_Settings.ScriptCommentPrefix + step.Comment);
            }
            foreach (var child in step.Children)
            {
                WriteStep(writer, child, string.Empty, depth + 1);
            }
        }
    }
}
