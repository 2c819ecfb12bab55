// Stand-in for the host's data layer (Dionex.Chromeleon.Data, Dionex.Chromeleon.Common.InjectionQuery):
// the data vault servers of this machine, read from the plain data folder shipped beside the stand-in
// (DataVaults/DataVaults.xml, or the file that BRIMEREL_DATAVAULTS names), item lookup by URL, and the
// injection query that searches a data vault's injections.
namespace Dionex.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Dionex.Chromeleon.Common;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Common.InjectionQuery;

    public class DataSourceManager
    {
        private static readonly object s_Sync = new object();
        private static DataSourceManager s_Instance;
        private readonly List<DataSourceHost> m_Hosts = new List<DataSourceHost>();

        /// <summary>The servers of the data folder, read on first use.</summary>
        public static DataSourceManager Instance
        {
            get
            {
                lock (s_Sync)
                {
                    return s_Instance ?? (s_Instance = new DataSourceManager(ContentFile));
                }
            }
        }

        /// <summary>Forgets every change: the next use reads the data folder again.</summary>
        public static void Reset()
        {
            lock (s_Sync)
            {
                s_Instance = null;
            }
        }

        private static string ContentFile
        {
            get
            {
                var file = Environment.GetEnvironmentVariable("BRIMEREL_DATAVAULTS");
                return string.IsNullOrEmpty(file)
                    ? Path.Combine(Path.GetDirectoryName(typeof(DataSourceManager).Assembly.Location), "DataVaults", "DataVaults.xml")
                    : file;
            }
        }

        public DataSourceManager(string contentFile)
        {
            foreach (var server in XDocument.Load(contentFile).Root.Elements("server"))
            {
                var host = new DataSourceHost((string)server.Attribute("name"), (string)server.Attribute("orgUnit") ?? string.Empty,
                    ((string)server.Attribute("alternativeNames") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                m_Hosts.Add(host);
                foreach (var vault in server.Elements("dataVault"))
                {
                    var source = new DataSource((string)vault.Attribute("name"))
                    {
                        ItemAuditTrailEnabled = (bool?)vault.Attribute("itemAuditTrail") ?? false,
                        KeepsVersions = (bool?)vault.Attribute("versions") ?? false,
                        IsControllerVault = (bool?)vault.Attribute("controllerVault") ?? false
                    };
                    foreach (var group in ((string)vault.Attribute("accessGroups") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        source.AccessGroups.Add(group);
                    }
                    host.DataSourcesInternal.InsertItem(host.DataSourcesInternal.Count, source);
                    source.AttachTo(host);
                    foreach (var field in vault.Elements("customField"))
                    {
                        source.GlobalCustomFieldsInternal.Add((string)field.Attribute("name"), (string)field.Attribute("description"), ReadType(field));
                    }
                    ReadChildren(vault, source);
                }
            }
            RawDataFiles.Read(this, contentFile);
        }

        public IEnumerable<IDataSourceHost> Hosts { get { return m_Hosts; } }

        private static IType ReadType(XElement field)
        {
            switch ((string)field.Attribute("type"))
            {
                case "numeric":
                    return new TypeNumeric(null, (double?)field.Attribute("default"), (int?)field.Attribute("digits") ?? 2, (string)field.Attribute("unit"), null);
                case "date":
                    return new TypeDateTime(null, null, null);
                default:
                    return new TypeString((int?)field.Attribute("maxLength") ?? 256, (string)field.Attribute("default") ?? string.Empty, null);
            }
        }

        private static void ReadChildren(XElement element, DataItem parent)
        {
            foreach (var child in element.Elements())
            {
                DataItem item = null;
                switch (child.Name.LocalName)
                {
                    case "folder":
                        item = new SubFolder((string)child.Attribute("name")) { IsRecycleBin = (bool?)child.Attribute("recycleBin") ?? false };
                        break;
                    case "processingMethod":
                        var method = new ProcessingMethodItem((string)child.Attribute("name"), (string)child.Attribute("title") ?? string.Empty);
                        foreach (var component in child.Elements("component"))
                        {
                            var added = new Component((string)component.Attribute("name"), (string)component.Attribute("channel") ?? string.Empty, method.ComponentsInternal);
                            added.Retention.RetentionTime = (double?)component.Attribute("retentionTime");
                            added.Retention.WindowWidth = (double?)component.Attribute("window");
                            method.ComponentsInternal.Add(added);
                        }
                        item = method;
                        break;
                    case "workflow":
                        var procedure = new Procedure((string)child.Attribute("name"), (string)child.Attribute("type") ?? string.Empty)
                        {
                            Description = (string)child.Attribute("description"),
                            State = (ProcedureState)Enum.Parse(typeof(ProcedureState), (string)child.Attribute("state") ?? "InDevelopment")
                        };
                        foreach (var tag in ((string)child.Attribute("tags") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            procedure.Tags.Add(tag);
                        }
                        procedure.SequenceDefinition.Read(child);
                        item = procedure;
                        break;
                    case "query":
                        item = new InjectionQueryDataItem((string)child.Attribute("name"), child.Element("injectionQuery").ToString());
                        break;
                    case "sequence":
                        var sequence = new Sequence((string)child.Attribute("name")) { Title = (string)child.Attribute("title") };
                        foreach (var injection in child.Elements("injection"))
                        {
                            var added = new Injection((string)injection.Attribute("name"));
                            added.Status.Value = (int)(InjectionStatus)Enum.Parse(typeof(InjectionStatus), (string)injection.Attribute("status") ?? "Single");
                            added.Type.Value = (int)(SampleType)Enum.Parse(typeof(SampleType), (string)injection.Attribute("type") ?? "Unknown");
                            added.Position.Value = (string)injection.Attribute("position") ?? string.Empty;
                            added.InjectVolume.Value = (double?)injection.Attribute("volume") ?? 1;
                            sequence.InjectionsInternal.Add(added);
                        }
                        foreach (var template in child.Elements("reportTemplate"))
                        {
                            sequence.ReportDefinitionsInternal.Add(ReportDefinitionItem.Read(template));
                        }
                        sequence.PreferredReportDefinitionName = (string)child.Attribute("defaultReportTemplate");
                        sequence.PreferredChannel = (string)child.Attribute("channel");
                        item = sequence;
                        break;
                    default:
                        continue;
                }
                parent.ListFor(item).InsertItem(parent.ListFor(item).Count, item);
                item.AttachTo(parent);
                if (item is FolderBase) ReadChildren(child, item);
            }
        }

        /// <summary>The instrument queue's question: the injections of the sequence at the URL that are still to run.</summary>
        public static IList<Uri> GetInjectionsToRun(Uri sequenceUrl)
        {
            var sequence = Instance.GetItem(sequenceUrl) as ISequence;
            return sequence == null ? null : sequence.Injections
                .Where(i => (InjectionStatus)(int)(i.Status.Value ?? 0) != InjectionStatus.Finished).Select(i => i.Url).ToList();
        }

        /// <summary>The item with the URL: a server, a data vault or an item stored in one.</summary>
        public IDataItem GetItem(Uri url)
        {
            if (url == null) throw new ArgumentNullException("url");
            var host = m_Hosts.FirstOrDefault(h => string.Equals(h.Name, url.Host, StringComparison.OrdinalIgnoreCase) ||
                h.AlternativeNames.Contains(url.Host, StringComparer.OrdinalIgnoreCase));
            if (host == null) return null;
            DataItem item = host;
            foreach (var segment in url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var name = Uri.UnescapeDataString(segment);
                var children = item.ChildLists;
                item = children == null ? null : children.Lists.SelectMany(l => l.Items)
                    .FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
                if (item == null) return null;
            }
            return item;
        }
    }

    /// <summary>A saved injection query: its conditions kept as XML.</summary>
    public partial class InjectionQueryDataItem : DataItem, IInjectionQueryDataItem
    {
        private readonly ChildCollection m_Children;
        private string m_PreferredChannel, m_PreferredDataPresentationLayoutName, m_PreferredReportDefinitionName;
        private IDataPresentationLayout m_PreferredDataPresentationLayout;
        private IReportDefinition m_PreferredReportDefinition;

        public InjectionQueryDataItem(string name, string xmlData) : base(name)
        {
            XmlData = xmlData;
            AssociatedFilesInternal = new AssociatedFileList(this);
            DataPresentationLayoutsInternal = new DataPresentationLayoutList(this);
            ReportDefinitionsInternal = new ReportDefinitionList(this);
            m_Children = new ChildCollection(this, ReportDefinitionsInternal, DataPresentationLayoutsInternal, AssociatedFilesInternal);
        }

        internal AssociatedFileList AssociatedFilesInternal { get; private set; }
        internal DataPresentationLayoutList DataPresentationLayoutsInternal { get; private set; }
        internal ReportDefinitionList ReportDefinitionsInternal { get; private set; }

        public IChildCollection Children { get { return m_Children; } }
        internal override ChildCollection ChildLists { get { return m_Children; } }
        public IAssociatedFileList AssociatedFiles { get { return AssociatedFilesInternal; } }
        public IDataPresentationLayoutList DataPresentationLayouts { get { return DataPresentationLayoutsInternal; } }
        public IReportDefinitionList ReportDefinitions { get { return ReportDefinitionsInternal; } }
        public string XmlData { get; private set; }
        public string PreferredChannel { get { return m_PreferredChannel; } set { Change(() => m_PreferredChannel = value); } }
        public string PreferredDataPresentationLayoutName { get { return m_PreferredDataPresentationLayoutName; } set { Change(() => m_PreferredDataPresentationLayoutName = value); } }
        public IDataPresentationLayout PreferredDataPresentationLayout { get { return m_PreferredDataPresentationLayout; } set { Change(() => m_PreferredDataPresentationLayout = value); } }
        public string PreferredReportDefinitionName { get { return m_PreferredReportDefinitionName; } set { Change(() => m_PreferredReportDefinitionName = value); } }
        public IReportDefinition PreferredReportDefinition { get { return m_PreferredReportDefinition; } set { Change(() => m_PreferredReportDefinition = value); } }
    }

    /// <summary>Runs an injection query over a data vault: the injections of its sequences that meet every condition.</summary>
    public class InjectionQuery
    {
        public IEnumerable<IInjection> Execute(IInjectionQueryDataItem query, IDataSource dataSource)
        {
            IInjectionQueryDataModel injectionQuery, instrumentQuery;
            InjectionQueryDataModel.LoadInjectionQueryFromXml(query.XmlData, out injectionQuery, out instrumentQuery);
            var model = (InjectionQueryDataModel)injectionQuery;
            var source = (model != null ? model.QueryDataSource as IDataSource : null) ?? dataSource;
            return Sequences((DataItem)source)
                .SelectMany(s => s.InjectionsInternal)
                .Cast<Injection>().Where(i => model == null || model.Conditions.All(c => c.Matches(i)))
                .Cast<IInjection>().ToList();
        }

        private static IEnumerable<Sequence> Sequences(DataItem item)
        {
            var sequence = item as Sequence;
            if (sequence != null) return new[] { sequence };
            var children = item.ChildLists;
            return children == null ? Enumerable.Empty<Sequence>() : children.Lists.SelectMany(l => l.Items).SelectMany(Sequences);
        }
    }
}

namespace Dionex.Chromeleon.Common
{
    /// <summary>A data source that queries can run on.</summary>
    public interface ISupportDataBaseQuery
    {
    }
}

namespace Dionex.Chromeleon.Common.InjectionQuery
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Dionex.Chromeleon.Data;

    public interface IInjectionQueryDataModel
    {
        ISupportDataBaseQuery QueryDataSource { get; set; }
    }

    /// <summary>One condition: an injection field (name, status, type, position, volume or a custom field) compared with a value.</summary>
    public class QueryCondition
    {
        public string Field { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }

        public bool Matches(Data.Injection injection)
        {
            string actual;
            switch (Field.ToLowerInvariant())
            {
                case "name": actual = injection.Name; break;
                case "status": actual = ((InjectionStatus)(int)injection.Status.Value.GetValueOrDefault()).ToString(); break;
                case "type": actual = ((SampleType)(int)injection.Type.Value.GetValueOrDefault()).ToString(); break;
                case "position": actual = injection.Position.Value; break;
                case "volume": actual = injection.InjectVolume.Value.HasValue ? injection.InjectVolume.Value.Value.ToString(CultureInfo.InvariantCulture) : null; break;
                default:
                    var value = injection.CustomFieldValuesInternal.GetByShortName(Field);
                    actual = value == null || value.Value.BindingValue == null ? null : Convert.ToString(value.Value.BindingValue, CultureInfo.InvariantCulture);
                    break;
            }
            double left, right;
            bool numeric = double.TryParse(actual, NumberStyles.Float, CultureInfo.InvariantCulture, out left) &&
                           double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out right);
            int comparison = numeric ? left.CompareTo(double.Parse(Value, CultureInfo.InvariantCulture)) : string.Compare(actual, Value, StringComparison.OrdinalIgnoreCase);
            switch (Operator)
            {
                case "=": return comparison == 0;
                case "<>": return comparison != 0;
                case "<": return comparison < 0;
                case ">": return comparison > 0;
                case "<=": return comparison <= 0;
                case ">=": return comparison >= 0;
                case "like": return actual != null && actual.IndexOf(Value.Trim('%', '*'), StringComparison.OrdinalIgnoreCase) >= 0;
                default: throw new FormatException("Unknown query operator " + Operator);
            }
        }
    }

    /// <summary>
    /// A query as XML: &lt;injectionQuery&gt;&lt;condition field="status" operator="=" value="Finished"/&gt;&lt;/injectionQuery&gt;,
    /// optionally with an &lt;instrumentQuery&gt; beside it.
    /// </summary>
    public class InjectionQueryDataModel : IInjectionQueryDataModel
    {
        public InjectionQueryDataModel()
        {
            Conditions = new List<QueryCondition>();
        }

        public IList<QueryCondition> Conditions { get; private set; }

        public ISupportDataBaseQuery QueryDataSource { get; set; }

        public static void LoadInjectionQueryFromXml(string xml, out IInjectionQueryDataModel injectionQuery, out IInjectionQueryDataModel instrumentQuery)
        {
            var root = XElement.Parse(xml);
            injectionQuery = Read(root.Name.LocalName == "injectionQuery" ? root : root.Element("injectionQuery"));
            instrumentQuery = Read(root.Element("instrumentQuery"));
        }

        public static string SaveInjectionQueryToXml(IInjectionQueryDataModel injectionQuery, IInjectionQueryDataModel instrumentQuery)
        {
            var root = Write("injectionQuery", injectionQuery as InjectionQueryDataModel);
            if (instrumentQuery != null) root.Add(Write("instrumentQuery", (InjectionQueryDataModel)instrumentQuery));
            return root.ToString();
        }

        private static InjectionQueryDataModel Read(XElement element)
        {
            if (element == null) return null;
            var model = new InjectionQueryDataModel();
            foreach (var condition in element.Elements("condition"))
            {
                model.Conditions.Add(new QueryCondition { Field = (string)condition.Attribute("field"), Operator = (string)condition.Attribute("operator") ?? "=", Value = (string)condition.Attribute("value") });
            }
            return model;
        }

        private static XElement Write(string name, InjectionQueryDataModel model)
        {
            var element = new XElement(name);
            if (model == null) return element;
            foreach (var condition in model.Conditions)
            {
                element.Add(new XElement("condition", new XAttribute("field", condition.Field), new XAttribute("operator", condition.Operator), new XAttribute("value", condition.Value ?? string.Empty)));
            }
            return element;
        }
    }
}

namespace Dionex.Chromeleon.VisualComponents.Procedures
{
    using System.Collections.Generic;

    public enum CreationLogLevel { Info, Warning, Error }

    public interface ISequenceCreationLogItem
    {
        CreationLogLevel Level { get; }
        string CreationInfo { get; }
    }

    public interface ISequenceCreationResult
    {
        bool Successful { get; }
        IEnumerable<ISequenceCreationLogItem> CreationInfo { get; }
    }
}
