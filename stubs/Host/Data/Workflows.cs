// Stand-in for the host's workflows (eWorkflows) of the data layer (Dionex.Chromeleon.Data,
// Dionex.Chromeleon.VisualComponents.Procedures): a workflow's sequence definition (the instruments it is
// meant for and the layout of its injections, read from the data folder) and the creation of a sequence
// with its injections from it, with the creation log.
namespace Dionex.Chromeleon.VisualComponents.Procedures
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.Data;
    using Dionex.Common.LogicUtil.TrayLayout;

    /// <summary>What a sequence is created for: instrument, inject device and its positions, methods, name and folder URL.</summary>
    public class SequenceCreationContext
    {
        public Dionex.Chromeleon.Instruments.Client.IInstrument Instrument { get; set; }
        public IDevice InjectDevice { get; set; }
        public IInstrumentMethod InstrumentMethod { get; set; }
        public IProcessingMethod ProcessingMethod { get; set; }
        public IReportDefinition ReportDefinition { get; set; }
        public IDataPresentationLayout DataPresentationLayout { get; set; }
        public int NumberOfSamples { get; set; }
        public string StartPosition { get; set; }
        public List<RackPosition> RackPositions { get; set; }
        public string SequenceName { get; set; }
        public string SequenceDescription { get; set; }
        public string SequenceLocation { get; set; }
    }

    public class AssociatedInstrument
    {
        public string InstrumentServerName { get; set; }
        public string InstrumentName { get; set; }
    }

    /// <summary>One injection of a workflow's layout; a samples entry stands for as many injections as samples are asked for.</summary>
    public class LayoutEntry
    {
        public string Name { get; set; }
        public SampleType Type { get; set; }
        public double Volume { get; set; }
        public bool Samples { get; set; }
    }

    /// <summary>The injections a workflow makes, in order; each takes the next position from the start position on.</summary>
    public class SequenceLayout
    {
        public IList<LayoutEntry> Entries { get; } = new List<LayoutEntry>();

        /// <summary>The injections for the number of samples.</summary>
        public IEnumerable<LayoutEntry> Expand(int numberOfSamples)
        {
            foreach (var entry in Entries)
            {
                if (!entry.Samples)
                {
                    yield return entry;
                    continue;
                }
                for (var n = 1; n <= numberOfSamples; n++)
                {
                    yield return new LayoutEntry { Name = entry.Name + " " + n, Type = entry.Type, Volume = entry.Volume };
                }
            }
        }

        /// <summary>The positions from which the layout (one sample) still fits into the given positions.</summary>
        public IList<string> GetAvailableStartPositions(IEnumerable<RackPosition> positions)
        {
            var all = positions.Select(p => p.ToString()).ToList();
            return all.Take(Math.Max(0, all.Count - Expand(1).Count() + 1)).ToList();
        }
    }

    public class SequenceDefinition
    {
        public IList<AssociatedInstrument> AssociatedInstruments { get; } = new List<AssociatedInstrument>();
        public SequenceLayout Layout { get; } = new SequenceLayout();

        /// <summary>Reads the workflow element's instrument and injection elements.</summary>
        public void Read(XElement workflow)
        {
            foreach (var instrument in workflow.Elements("instrument"))
            {
                AssociatedInstruments.Add(new AssociatedInstrument { InstrumentServerName = (string)instrument.Attribute("server"), InstrumentName = (string)instrument.Attribute("name") });
            }
            foreach (var injection in workflow.Elements("injection"))
            {
                Layout.Entries.Add(new LayoutEntry
                {
                    Name = (string)injection.Attribute("name"),
                    Type = (SampleType)Enum.Parse(typeof(SampleType), (string)injection.Attribute("type") ?? "Unknown"),
                    Volume = (double?)injection.Attribute("volume") ?? 1,
                    Samples = (bool?)injection.Attribute("samples") ?? false
                });
            }
        }
    }

    internal class SequenceCreationLogItem : ISequenceCreationLogItem
    {
        public CreationLogLevel Level { get; set; }
        public string CreationInfo { get; set; }
    }

    internal class SequenceCreationResult : ISequenceCreationResult
    {
        private readonly List<ISequenceCreationLogItem> m_Log = new List<ISequenceCreationLogItem>();

        public bool Successful { get; set; }
        public IEnumerable<ISequenceCreationLogItem> CreationInfo { get { return m_Log; } }

        public SequenceCreationResult Add(CreationLogLevel level, string format, params object[] args)
        {
            m_Log.Add(new SequenceCreationLogItem { Level = level, CreationInfo = string.Format(CultureInfo.InvariantCulture, format, args) });
            return this;
        }
    }
}

namespace Dionex.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dionex.Chromeleon.VisualComponents.Procedures;

    public partial interface IProcedure
    {
        SequenceDefinition SequenceDefinition { get; }
        ISequenceCreationResult TryCreateSequence(SequenceCreationContext context, out ISequence sequence);
    }

    public partial class Procedure
    {
        public SequenceDefinition SequenceDefinition { get; } = new SequenceDefinition();

        /// <summary>
        /// Makes the sequence and its injections from the layout, each injection at the next position from the
        /// start position on, and stores it in the folder of the location; nothing is stored when an error is logged.
        /// </summary>
        public ISequenceCreationResult TryCreateSequence(SequenceCreationContext context, out ISequence sequence)
        {
            sequence = null;
            var result = new SequenceCreationResult();
            var folder = string.IsNullOrEmpty(context.SequenceLocation) ? null : DataSourceManager.Instance.GetItem(new Uri(context.SequenceLocation)) as FolderBase;
            if (folder == null)
            {
                return result.Add(CreationLogLevel.Error, "The location '{0}' is no folder of a data vault.", context.SequenceLocation);
            }
            if (!AccessCheck.HasAccess(folder))
            {
                return result.Add(CreationLogLevel.Error, "No access to the data vault of {0}.", folder.Url);
            }
            if (context.NumberOfSamples < 0)
            {
                return result.Add(CreationLogLevel.Error, "The number of samples ({0}) is negative.", context.NumberOfSamples);
            }
            if (context.NumberOfSamples == 0 && SequenceDefinition.Layout.Entries.Any(e => e.Samples))
            {
                result.Add(CreationLogLevel.Warning, "No samples asked for: the workflow's samples are left out.");
            }

            var positions = context.RackPositions == null ? new List<string>() : context.RackPositions.Select(p => p.ToString()).ToList();
            var start = string.IsNullOrEmpty(context.StartPosition) ? 0 : positions.FindIndex(p => string.Equals(p, context.StartPosition, StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                return result.Add(CreationLogLevel.Error, "The start position {0} is not available.", context.StartPosition);
            }
            var injections = SequenceDefinition.Layout.Expand(context.NumberOfSamples).ToList();
            if (injections.Count > positions.Count - start)
            {
                return result.Add(CreationLogLevel.Error, "{0} injections need {0} positions; {1} are available from {2} on.", injections.Count, positions.Count - start, start < positions.Count ? positions[start] : "the start");
            }

            var created = new Sequence(context.SequenceName) { Title = context.SequenceDescription, OriginalProcedure = this };
            if (context.Instrument != null)
            {
                created.Instrument = context.Instrument.Name;
                created.InstrumentUri = context.Instrument.ApplicationUri;
            }
            var instrumentMethod = context.InstrumentMethod;
            for (var i = 0; i < injections.Count; i++)
            {
                var injection = new Injection(injections[i].Name);
                injection.Type.Value = (int)injections[i].Type;
                injection.InjectVolume.Value = injections[i].Volume;
                injection.Position.Value = positions[start + i];
                injection.InstrumentMethodName.Value = instrumentMethod == null ? string.Empty : instrumentMethod.Name;
                injection.ProcessingMethodName.Value = context.ProcessingMethod == null ? string.Empty : context.ProcessingMethod.Name;
                created.InjectionsInternal.Add(injection);
                result.Add(CreationLogLevel.Info, "Injection {0} ({1}) at {2}", injection.Name, injections[i].Type, positions[start + i]);
            }
            try
            {
                foreach (var item in new IDataItem[] { context.InstrumentMethod, context.ProcessingMethod, context.ReportDefinition, context.DataPresentationLayout }.Where(item => item != null))
                {
                    item.CopyTo(created, item.Name, CopyOptions.CopyCurrentOnly);
                }
                var list = folder.ListFor(created);
                folder.AttachChild(created, list, list.Count);
            }
            catch (DataLayerException ex)
            {
                return result.Add(CreationLogLevel.Error, "The sequence cannot be stored: {0}", ex.Message);
            }
            result.Add(CreationLogLevel.Info, "Sequence {0} created from workflow {1} with {2} injections.", created.Url, Name, injections.Count);
            result.Successful = true;
            sequence = created;
            return result;
        }
    }
}
