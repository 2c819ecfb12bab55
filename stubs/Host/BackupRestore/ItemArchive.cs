// Stand-in for the host's backup/restore engine (Dionex.BackupRestore.Engine): the items of the data vault server
// stand-in written to XML and read back, each with its children, its values, custom fields and custom field values.
// Injection raw data (signals, spectral fields, MS raw data) is written as the options ask for, each as a plain file
// of the archive (raw/...) that its element names; items of other kinds (instrument methods, spectra libraries)
// are not archived.
namespace Dionex.BackupRestore.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Data;
    using Dionex.Chromeleon.Data.Common.RawFileService;
    using Dionex.Chromeleon.RawData;
    using Dionex.Common.Controls.SpreadsheetControl;

    internal static class ItemArchive
    {
        private static readonly CultureInfo s_Invariant = CultureInfo.InvariantCulture;

        /// <summary>Element names of the kinds of items (the rest are written with their class name).</summary>
        private static readonly Dictionary<Type, string> s_Kinds = new Dictionary<Type, string>
        {
            { typeof(SubFolder), "folder" }, { typeof(Sequence), "sequence" }, { typeof(Injection), "injection" },
            { typeof(ProcessingMethodItem), "processingMethod" }, { typeof(Procedure), "workflow" }, { typeof(InjectionQueryDataItem), "query" },
            { typeof(ReportDefinitionItem), "reportDefinition" }, { typeof(DataPresentationLayout), "viewSettings" }, { typeof(AssociatedFile), "file" },
            { typeof(ElectronicReport), "electronicReport" }, { typeof(SignalItem), "signal" }, { typeof(SpectralFieldItem), "spectralField" }, { typeof(MSRawItem), "msRaw" }
        };

        /// <summary>The number of items in the tree of the item (itself and all its descendants written).</summary>
        public static int Count(DataItem item, BackupOptions options)
        {
            return 1 + Children(item, options).Sum(c => Count(c, options));
        }

        private static IEnumerable<DataItem> Children(DataItem item, BackupOptions options)
        {
            var lists = item.ChildLists;
            // A signal's chromatogram is made with the signal.
            if (lists == null || item is SignalItem) return Enumerable.Empty<DataItem>();
            return lists.Lists.Where(l => (options & BackupOptions.IncludeSpectralRawData) != 0 || l.ItemType != typeof(ISpectralField))
                .Where(l => (options & BackupOptions.IncludeMsRawData) != 0 || l.ItemType != typeof(IMSRawItem))
                .SelectMany(l => l.Items).ToList();
        }

        /// <param name="raw">Takes the raw data files by their archive path.</param>
        public static XElement Write(DataItem item, BackupOptions options, IDictionary<string, byte[]> raw)
        {
            string kind;
            if (!s_Kinds.TryGetValue(item.GetType(), out kind)) throw new NotSupportedException(string.Format("{0}: this backup engine cannot archive a {1}.", item.Url, item.GetType().Name));
            var element = new XElement(kind);
            element.Add(new XAttribute("name", item.Name), new XAttribute("id", item.Id));
            if ((options & BackupOptions.IncludeVersions) != 0 && item.IsVersioned()) element.Add(new XAttribute("version", item.VersionTransactionNumber));
            foreach (var property in item.GetType().GetProperties().Where(p => typeof(IValue).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0))
            {
                element.Add(WriteValue("value", property.Name, (IValue)property.GetValue(item)));
            }

            var sequence = item as Sequence;
            if (sequence != null)
            {
                Attribute(element, "title", sequence.Title);
                Attribute(element, "instrument", sequence.Instrument);
                Attribute(element, "instrumentUri", sequence.InstrumentUri);
                Attribute(element, "preferredChannel", sequence.PreferredChannel);
                element.Add(sequence.CustomFieldsInternal.Select(f => WriteField("customField", f)));
                element.Add(sequence.InjectionsInternal.CustomFieldsInternal.Select(f => WriteField("injectionField", f)));
                element.Add(sequence.CustomFieldValuesInternal.Select(v => WriteValue("customValue", v.CustomField.ShortName, v.Value)));
            }
            var injection = item as Injection;
            if (injection != null)
            {
                element.Add(injection.CustomFieldValuesInternal.Select(v => WriteValue("customValue", v.CustomField.ShortName, v.Value)));
            }
            var method = item as ProcessingMethodItem;
            if (method != null)
            {
                foreach (var component in method.ComponentsInternal)
                {
                    var written = new XElement("component", new XAttribute("name", component.Name.Value), new XAttribute("channel", component.Channel.Value ?? string.Empty));
                    Attribute(written, "retentionTime", component.Retention.RetentionTime);
                    Attribute(written, "window", component.Retention.WindowWidth);
                    element.Add(written);
                }
            }
            var procedure = item as Procedure;
            if (procedure != null)
            {
                Attribute(element, "state", procedure.State);
                Attribute(element, "description", procedure.Description);
                Attribute(element, "tags", string.Join(" ", procedure.Tags));
            }
            var query = item as InjectionQueryDataItem;
            if (query != null)
            {
                element.Add(new XElement("xmlData", query.XmlData));
            }
            var definition = item as ReportDefinitionItem;
            if (definition != null)
            {
                element.Add(new XElement("print", new XAttribute("toFile", definition.PrintSettings.PrintToFile), new XAttribute("file", definition.PrintSettings.PrintFileName ?? string.Empty)));
                element.Add(new XElement("export", new XAttribute("location", definition.ExportSettings.Location ?? string.Empty),
                    definition.ExportSettings.Formats.Where(f => f.Value.Enabled).Select(f => new XAttribute(f.Key, f.Value.Parameters.FileNameFormula ?? string.Empty))));
                element.Add(WriteSheets(definition.Sheets, false));
            }
            var report = item as ElectronicReport;
            if (report != null) element.Add(WriteSheets(report.Pages, true));
            var signal = item as SignalItem;
            if (signal != null)
            {
                element.Add(signal.File.Facts.Select(f => new XAttribute(f.Key, f.Value)));
                AddRaw(element, raw, Encoding.UTF8.GetBytes(string.Join("\n", signal.File.Select(p => string.Format(s_Invariant, "{0:R} {1:R}", p.X, p.Y)))));
            }
            var field = item as SpectralFieldItem;
            if (field != null) AddRaw(element, raw, field.Reader.File.Bytes);
            var msRaw = item as MSRawItem;
            if (msRaw != null)
            {
                element.Add(new XAttribute("fileId", msRaw.FileId));
                AddRaw(element, raw, Bytes(msRaw));
            }
            element.Add(Children(item, options).Select(c => Write(c, options, raw)));
            return element;
        }

        /// <summary>A new item, not yet stored, made from its element; its children are placed under it.</summary>
        /// <param name="raw">The raw data files of the archive by their path.</param>
        public static DataItem Read(XElement element, IDictionary<string, byte[]> raw)
        {
            var name = (string)element.Attribute("name");
            DataItem item;
            switch (element.Name.LocalName)
            {
                case "folder": item = new SubFolder(name); break;
                case "sequence": item = new Sequence(name); break;
                case "injection": item = new Injection(name); break;
                case "processingMethod": item = new ProcessingMethodItem(name, string.Empty); break;
                case "workflow": item = new Procedure(name, string.Empty); break;
                case "query": item = new InjectionQueryDataItem(name, (string)element.Element("xmlData")); break;
                case "reportDefinition": item = ReportDefinitionItem.Read(element); break;
                case "electronicReport": item = new ElectronicReport(name, ReportDefinitionItem.Read(element).Sheets); break;
                case "viewSettings": item = new DataPresentationLayout(name); break;
                case "file": item = new AssociatedFile(name); break;
                case "signal":
                    var facts = element.Attributes().Where(a => !new[] { "name", "id", "raw", "url", "version" }.Contains(a.Name.LocalName)).ToDictionary(a => a.Name.LocalName, a => a.Value);
                    var lines = Encoding.UTF8.GetString(Raw(element, raw)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    item = new SignalItem(name, new SignalFile(lines.Select(SignalFile.ParsePoint), name, facts));
                    break;
                case "spectralField": item = new SpectralFieldItem(name, ReadSpectraFile(Raw(element, raw))); break;
                case "msRaw": item = new MSRawItem(name, (string)element.Attribute("fileId"), ReadSpectraFile(Raw(element, raw))); break;
                default: throw new InvalidDataException("Unknown item kind " + element.Name.LocalName);
            }
            foreach (var value in element.Elements("value"))
            {
                var property = item.GetType().GetProperty((string)value.Attribute("name"));
                if (property != null) SetValue((IValue)property.GetValue(item), (string)value.Attribute("v"));
            }

            var sequence = item as Sequence;
            if (sequence != null)
            {
                sequence.Title = (string)element.Attribute("title");
                sequence.Instrument = (string)element.Attribute("instrument");
                sequence.InstrumentUri = element.Attribute("instrumentUri") == null ? null : new Uri((string)element.Attribute("instrumentUri"));
                sequence.PreferredChannel = (string)element.Attribute("preferredChannel");
                foreach (var field in element.Elements("customField")) ReadField(sequence.CustomFieldsInternal, field);
                foreach (var field in element.Elements("injectionField")) ReadField(sequence.InjectionsInternal.CustomFieldsInternal, field);
                ReadCustomValues(sequence.CustomFieldValuesInternal, element);
            }
            var method = item as ProcessingMethodItem;
            if (method != null)
            {
                foreach (var component in element.Elements("component"))
                {
                    var added = new Component((string)component.Attribute("name"), (string)component.Attribute("channel"), method.ComponentsInternal);
                    added.Retention.RetentionTime = (double?)component.Attribute("retentionTime");
                    added.Retention.WindowWidth = (double?)component.Attribute("window");
                    method.ComponentsInternal.Add(added);
                }
            }
            var procedure = item as Procedure;
            if (procedure != null)
            {
                procedure.State = (ProcedureState)Enum.Parse(typeof(ProcedureState), (string)element.Attribute("state") ?? "InDevelopment");
                procedure.Description = (string)element.Attribute("description");
                foreach (var tag in ((string)element.Attribute("tags") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) procedure.Tags.Add(tag);
            }

            foreach (var childElement in element.Elements().Where(e => e.Attribute("name") != null && e.Attribute("id") != null))
            {
                var child = Read(childElement, raw);
                var list = item.ListFor(child);
                list.InsertItem(list.Count, child);
                child.AttachTo(item);
                var injection = child as Injection;
                if (injection != null) ReadCustomValues(injection.CustomFieldValuesInternal, childElement);
            }
            return item;
        }

        /// <summary>Keeps the MS raw files of the restored items at the file server of the vault they are now stored in.</summary>
        public static void StoreRawFiles(DataItem item)
        {
            var msRaw = item as MSRawItem;
            if (msRaw != null) RawFileServer.Store(item.DataSource.Name, msRaw.FileId, Bytes(msRaw));
            var lists = item.ChildLists;
            if (lists != null) foreach (var child in lists.Lists.SelectMany(l => l.Items).ToList()) StoreRawFiles(child);
        }

        private static byte[] Bytes(ISerializableBinaryData data)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream)) data.WriteBinaryDataTo(writer);
                return stream.ToArray();
            }
        }

        private static void AddRaw(XElement element, IDictionary<string, byte[]> raw, byte[] content)
        {
            var path = string.Format("raw/{0}.txt", raw.Count + 1);
            raw.Add(path, content);
            element.Add(new XAttribute("raw", path));
        }

        private static byte[] Raw(XElement element, IDictionary<string, byte[]> raw)
        {
            byte[] content;
            if (!raw.TryGetValue((string)element.Attribute("raw") ?? string.Empty, out content)) throw new InvalidDataException("The archive lacks the raw data of " + (string)element.Attribute("name"));
            return content;
        }

        /// <summary>A spectra file read from its content (the reader takes a file).</summary>
        private static SpectraFile ReadSpectraFile(byte[] content)
        {
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, content);
                return new SpectraFile(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>Sheets in the form of the data folder's report templates; frozen pages keep their values, not their formulas.</summary>
        private static IEnumerable<XElement> WriteSheets(IEnumerable<Worksheet> sheets, bool frozen)
        {
            foreach (var sheet in sheets)
            {
                var element = new XElement("sheet", new XAttribute("name", sheet.Name), new XAttribute("protected", sheet.Protected));
                Attribute(element, "leftHeader", sheet.PageSetup.LeftHeader);
                Attribute(element, "centerHeader", sheet.PageSetup.CenterHeader);
                Attribute(element, "rightHeader", sheet.PageSetup.RightHeader);
                Attribute(element, "leftFooter", sheet.PageSetup.LeftFooter);
                Attribute(element, "centerFooter", sheet.PageSetup.CenterFooter);
                Attribute(element, "rightFooter", sheet.PageSetup.RightFooter);
                foreach (var cell in sheet.Cells)
                {
                    var written = new XElement("cell", new XAttribute("address", CellAddress.Format(cell.Key.Item1, cell.Key.Item2)));
                    Attribute(written, "format", cell.Value.NumberFormat);
                    if (cell.Value.IsReportFormula && !frozen) written.Add(new XAttribute("formula", cell.Value.Formula.TrimStart('=')));
                    else if (cell.Value.Value is double) written.Add(new XAttribute("number", cell.Value.Value));
                    else Attribute(written, "value", cell.Value.Value == null ? null : Convert.ToString(cell.Value.Value, s_Invariant));
                    element.Add(written);
                }
                yield return element;
            }
        }

        private static void Attribute(XElement element, string name, object value)
        {
            if (value != null) element.Add(new XAttribute(name, value));
        }

        private static XElement WriteValue(string elementName, string name, IValue value)
        {
            var element = new XElement(elementName, new XAttribute("name", name));
            var raw = value == null ? null : value.BindingValue;
            if (raw is DateTime) raw = ((DateTime)raw).ToString("o", s_Invariant);
            if (raw is DateTimeOffset) raw = ((DateTimeOffset)raw).ToString("o", s_Invariant);
            if (raw != null) element.Add(new XAttribute("v", Convert.ToString(raw, s_Invariant)));
            return element;
        }

        private static void SetValue(IValue value, string text)
        {
            if (value is INumericValue) ((INumericValue)value).Value = text == null ? (double?)null : double.Parse(text, s_Invariant);
            else if (value is IStringValue) ((IStringValue)value).Value = text;
            else if (value is IDateTimeValue) ((IDateTimeValue)value).Value = text == null ? (DateTime?)null : DateTime.Parse(text, s_Invariant, DateTimeStyles.RoundtripKind);
            else if (value is IDateTimeOffsetValue) ((IDateTimeOffsetValue)value).Value = text == null ? (DateTimeOffset?)null : DateTimeOffset.Parse(text, s_Invariant);
        }

        private static void ReadCustomValues(CustomFieldValueCollection values, XElement element)
        {
            foreach (var value in element.Elements("customValue"))
            {
                var target = values.GetByShortName((string)value.Attribute("name"));
                if (target != null) SetValue(target.Value, (string)value.Attribute("v"));
            }
        }

        private static XElement WriteField(string elementName, ICustomField field)
        {
            var element = new XElement(elementName, new XAttribute("name", field.ShortName));
            if (field.LongName != field.ShortName) element.Add(new XAttribute("description", field.LongName.Substring(0, field.LongName.Length - field.ShortName.Length - 1)));
            var numeric = field.TypeDefinition as ITypeNumeric;
            var text = field.TypeDefinition as ITypeString;
            if (numeric != null)
            {
                element.Add(new XAttribute("type", "numeric"), new XAttribute("digits", numeric.Digits));
                Attribute(element, "unit", numeric.DefaultUnit);
                Attribute(element, "default", numeric.Default);
                if (numeric.Range != null) element.Add(new XAttribute("min", numeric.Range.Minimum), new XAttribute("max", numeric.Range.Maximum));
            }
            else if (text != null)
            {
                element.Add(new XAttribute("type", "string"), new XAttribute("maxLength", text.MaxLength));
                Attribute(element, "default", text.Default);
            }
            else
            {
                element.Add(new XAttribute("type", field.TypeDefinition is ITypeDateTimeOffset ? "dateTimeOffset" : "date"));
            }
            return element;
        }

        private static void ReadField(CustomFieldCollection fields, XElement element)
        {
            IType type;
            switch ((string)element.Attribute("type"))
            {
                case "numeric":
                    var range = element.Attribute("min") == null ? null : new Range<double>((double)element.Attribute("min"), (double)element.Attribute("max"));
                    type = new TypeNumeric(range, (double?)element.Attribute("default"), (int)element.Attribute("digits"), (string)element.Attribute("unit"), null);
                    break;
                case "string":
                    type = new TypeString((int)element.Attribute("maxLength"), (string)element.Attribute("default"), null);
                    break;
                case "dateTimeOffset":
                    type = new TypeDateTimeOffset(null, null, null);
                    break;
                default:
                    type = new TypeDateTime(null, null, null);
                    break;
            }
            fields.Add((string)element.Attribute("name"), (string)element.Attribute("description"), type);
        }
    }
}
