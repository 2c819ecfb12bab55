// Stand-in for the host's data layer (Dionex.Chromeleon.Data): the kinds of items a data vault server holds
// (server, data vaults, folders, sequences with their injections, processing methods with components,
// workflows, injection queries and the items kept beside them) and the item type table.
namespace Dionex.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Dionex.Chromeleon.Common.DataTypes;

    public enum InjectionStatus { Single, Multiple, Idle, Running, Finished, Interrupted, Cleared }

    public enum SampleType { Unknown, Blank, Calibration, CheckStandard, Matrix, Spiked, Unspiked, Validate }

    [Flags]
    public enum SignatureStatus { Unsigned = 0, Submitted = 1, Reviewed = 2, Approved = 4 }

    public enum ProcedureState { InDevelopment, ReadyForUse, Active, Retired }

    public interface IDataSourceHost : IParentItem
    {
        IEnumerable<string> AlternativeNames { get; }
        IDataSourceList DataSources { get; }
        bool IsLocalHost { get; }
        string OrgUnit { get; }
    }

    public interface IDataSourceList : IItemList<IDataSource> { }

    public interface IDataSource : IParentItem
    {
        bool Connected { get; }
        string DatabaseProductName { get; }
        string DatabaseProductVersion { get; }
        ICustomFieldCollection GlobalCustomFields { get; }
        bool IsControllerVault { get; }
        bool ItemAuditTrailEnabled { get; }
        Version PresentSchemaVersion { get; }
        Version RecentSchemaVersion { get; }
        IDataSourceHost Host { get; }
        void Unmount(bool force);
    }

    public interface IFolder : IParentItem
    {
        bool IsRecycleBin { get; }
    }

    public interface IAssociatedFile : IDataItem { }
    public interface IAssociatedFileList : IItemList<IAssociatedFile>, IList<IAssociatedFile> { }
    public interface IDataPresentationLayout : IDataItem { }
    public interface IDataPresentationLayoutList : IItemList<IDataPresentationLayout>, IList<IDataPresentationLayout> { bool ContainsKey(string name); }
    public interface IReportDefinition : IDataItem { }
    public interface IReportDefinitionList : IItemList<IReportDefinition>, IList<IReportDefinition> { bool ContainsKey(string name); }
    public interface IElectronicReport : IDataItem { }
    public interface IAuditTrail : IDataItem { }
    public partial interface ISignal : IDataItem { }
    public interface ISignalList : IItemList<ISignal> { void Clear(); }
    public partial interface ISpectralField : IDataItem { }
    public interface ISpectralFieldList : IItemList<ISpectralField> { void Clear(); }
    public partial interface IMSRawItem : IDataItem { }
    public interface IMSRawItemList : IItemList<IMSRawItem> { }

    public interface IElectronicSignature
    {
        SignatureStatus Status { get; }
        ITransactionLogEntry SubmitLogEntry { get; }
        ITransactionLogEntry ReviewLogEntry { get; }
        ITransactionLogEntry ApproveLogEntry { get; }
        IEnumerable<Exception> Verify();
    }

    /// <summary>An item that hands its defaults to the injections made for it.</summary>
    public interface ISampleParent
    {
        IInjectionList Injections { get; }
    }

    public interface ISequence : IParentItem, ISampleParent
    {
        IProcedure OriginalProcedure { get; }
        string Instrument { get; set; }
        Uri InstrumentUri { get; set; }
        string Title { get; set; }
        ICustomFieldCollection CustomFields { get; }
        ICustomFieldValueCollection CustomFieldValues { get; }
        string Server { get; set; }
        string PreferredChannel { get; set; }
        string PreferredReportDefinitionName { get; set; }
        IReportDefinition PreferredReportDefinition { get; }
        ItemList<IReportDefinition> ReportDefinitions { get; }
        ItemList<IProcessingMethod> ProcessingMethods { get; }
        ItemList<IInstrumentMethod> InstrumentMethods { get; }
        IList<IElectronicReport> ElectronicReports { get; }
        IElectronicSignature ElectronicSignature { get; }
        SignatureStatus DesignatedSignatureStates { get; set; }
    }

    public interface IInjectionList : IItemList<IInjection>, IList<IInjection>
    {
        IDictionary<string, IField> Fields { get; }
        ICustomFieldCollection CustomFields { get; }
    }

    public interface IInjection : IParentItem
    {
        IDateTimeOffsetValue InjectTime { get; }
        IAuditTrail AuditTrail { get; }
        ISignalList Signals { get; }
        ISpectralFieldList SpectralFields { get; }
        IMSRawItemList MSRawItems { get; }
        IStringValue Guid { get; }
        ICustomFieldValueCollection CustomFieldValues { get; }
        INumericValue InjectVolume { get; }
        INumericValue DilutionFactor { get; }
        INumericValue IstdAmount { get; }
        INumericValue Weight { get; }
        INumericValue Type { get; }
        INumericValue Status { get; }
        IStringValue Identification { get; }
        IStringValue ReplicateId { get; }
        IStringValue SpikeGroup { get; }
        IStringValue Category { get; }
        IStringValue Comment { get; }
        IStringValue ConcentrationLevel { get; }
        IStringValue Position { get; }
        IStringValue InstrumentMethodName { get; }
        IInstrumentMethod InstrumentMethod { get; }
        IStringValue ProcessingMethodName { get; }
        bool SingleInjectionLocked { get; }
        ITransactionLogEntry SingleInjectionLockLogEntry { get; }
        IProcessingMethod ProcessingMethod { get; }
    }

    public interface IRetention
    {
        double? RetentionTime { get; set; }
        double? WindowWidth { get; set; }
    }

    public partial interface IComponent
    {
        Guid Id { get; }
        IStringValue Channel { get; }
        IStringValue Comment { get; }
        IStringValue Name { get; }
        IRetention Retention { get; }
        ICustomFieldValueCollection CustomFieldValues { get; }
        ICustomFieldValueCollection ConcentrationValues { get; }
    }

    public interface IComponentList : IEnumerable<IComponent>
    {
        IConcentrationLevelCollection ConcentrationLevelCollection { get; }
    }

    public interface IPeakIdentificationList
    {
        ICustomFieldCollection CustomFieldCollection { get; }
    }

    public class CustomFieldCollectionEventArgs : EventArgs
    {
        public CustomFieldCollectionEventArgs(PropertyDescriptor propertyDescriptor) { PropertyDescriptor = propertyDescriptor; }

        public PropertyDescriptor PropertyDescriptor { get; private set; }
    }

    public interface IProcessingMethod : IDataItem
    {
        IComponentList Components { get; }
        IStringValue Title { get; }
    }

    public partial interface IProcedure : IParentItem
    {
        string Description { get; set; }
        bool ShowDescriptionAtLaunch { get; set; }
        ProcedureState State { get; set; }
        IStringValue Type { get; }
        IList<string> Tags { get; }
    }

    public interface IInjectionQueryDataItem : IParentItem
    {
        IAssociatedFileList AssociatedFiles { get; }
        IDataPresentationLayoutList DataPresentationLayouts { get; }
        IReportDefinitionList ReportDefinitions { get; }
        string XmlData { get; }
        string PreferredChannel { get; set; }
        string PreferredDataPresentationLayoutName { get; set; }
        IDataPresentationLayout PreferredDataPresentationLayout { get; set; }
        string PreferredReportDefinitionName { get; set; }
        IReportDefinition PreferredReportDefinition { get; set; }
    }

    public class DataSourceList : ItemList<IDataSource>, IDataSourceList { public DataSourceList(DataItem owner) : base(owner) { } }
    public class AssociatedFileList : ItemList<IAssociatedFile>, IAssociatedFileList { public AssociatedFileList(DataItem owner) : base(owner) { } }
    public class DataPresentationLayoutList : ItemList<IDataPresentationLayout>, IDataPresentationLayoutList { public DataPresentationLayoutList(DataItem owner) : base(owner) { } }
    public class ReportDefinitionList : ItemList<IReportDefinition>, IReportDefinitionList { public ReportDefinitionList(DataItem owner) : base(owner) { } }
    public class SignalList : ItemList<ISignal>, ISignalList { public SignalList(DataItem owner) : base(owner) { } }
    public class SpectralFieldList : ItemList<ISpectralField>, ISpectralFieldList { public SpectralFieldList(DataItem owner) : base(owner) { } }
    public class MSRawItemList : ItemList<IMSRawItem>, IMSRawItemList { public MSRawItemList(DataItem owner) : base(owner) { } }

    /// <summary>A file kept in a folder or sequence.</summary>
    public class AssociatedFile : DataItem, IAssociatedFile { public AssociatedFile(string name) : base(name) { } }

    /// <summary>A data presentation layout (view setting).</summary>
    public class DataPresentationLayout : DataItem, IDataPresentationLayout { public DataPresentationLayout(string name) : base(name) { } }

    /// <summary>A report definition (report template) kept as an item.</summary>
    public class ReportDefinitionItem : DataItem, IReportDefinition { public ReportDefinitionItem(string name) : base(name) { } }

    /// <summary>The data vault server: its data vaults.</summary>
    public class DataSourceHost : DataItem, IDataSourceHost
    {
        private readonly ChildCollection m_Children;

        public DataSourceHost(string name, string orgUnit, IEnumerable<string> alternativeNames) : base(name)
        {
            OrgUnit = orgUnit;
            AlternativeNames = alternativeNames.ToList();
            DataSourcesInternal = new DataSourceList(this);
            m_Children = new ChildCollection(this, DataSourcesInternal);
        }

        internal DataSourceList DataSourcesInternal { get; private set; }

        public override Uri Url { get { return new Uri("chrom://" + Name.ToUpperInvariant()); } }

        public IChildCollection Children { get { return m_Children; } }
        internal override ChildCollection ChildLists { get { return m_Children; } }
        public IEnumerable<string> AlternativeNames { get; private set; }
        public IDataSourceList DataSources { get { return DataSourcesInternal; } }
        public bool IsLocalHost { get { return true; } }
        public string OrgUnit { get; private set; }
    }

    /// <summary>A data vault or folder: holds folders, sequences, methods, workflows, queries and the files beside them.</summary>
    public abstract class FolderBase : DataItem
    {
        private ChildCollection m_Children;

        protected FolderBase(string name) : base(name)
        {
            MakeLists();
        }

        private void MakeLists()
        {
            m_Children = new ChildCollection(this, new ItemList<IFolder>(this), new ItemList<ISequence>(this), new ItemList<IProcessingMethod>(this), new ItemList<IInstrumentMethod>(this),
                new ItemList<IProcedure>(this), new ItemList<IInjectionQueryDataItem>(this), new ReportDefinitionList(this),
                new DataPresentationLayoutList(this), new AssociatedFileList(this), new ItemList<ISpectraLibrary>(this));
        }

        public IChildCollection Children { get { return m_Children; } }
        internal override ChildCollection ChildLists { get { return m_Children; } }

        protected override void CopyState(DataItem original)
        {
            MakeLists();
            foreach (var child in ((FolderBase)original).m_Children.Lists.SelectMany(l => l.Items).ToList())
            {
                child.CopyTo((IParentItem)this, child.Name, CopyOptions.CopyCurrentOnly);
            }
        }
    }

    public class DataSource : FolderBase, IDataSource, Dionex.Chromeleon.Common.ISupportDataBaseQuery
    {
        public DataSource(string name) : base(name)
        {
            GlobalCustomFieldsInternal = new CustomFieldCollection(null);
            AccessGroups = new List<string>();
            Connected = true;
            DatabaseProductName = "In-memory data vault";
            DatabaseProductVersion = "1.0";
            PresentSchemaVersion = RecentSchemaVersion = new Version(1, 0);
        }

        internal CustomFieldCollection GlobalCustomFieldsInternal { get; private set; }
        /// <summary>The access groups whose members may open the vault; none: every member of an access group.</summary>
        public IList<string> AccessGroups { get; private set; }
        /// <summary>A vault that keeps every version of its items (compliance).</summary>
        public bool KeepsVersions { get; set; }
        public bool Connected { get; private set; }
        public string DatabaseProductName { get; private set; }
        public string DatabaseProductVersion { get; private set; }
        public ICustomFieldCollection GlobalCustomFields { get { return GlobalCustomFieldsInternal; } }
        public bool IsControllerVault { get; set; }
        public bool ItemAuditTrailEnabled { get; set; }
        public Version PresentSchemaVersion { get; private set; }
        public Version RecentSchemaVersion { get; private set; }
        public IDataSourceHost Host { get { return (IDataSourceHost)Parent; } }

        public void Unmount(bool force)
        {
            Connected = false;
            var host = Parent as DataSourceHost;
            if (host != null) host.DataSourcesInternal.RemoveItem(this);
        }
    }

    public class SubFolder : FolderBase, IFolder
    {
        public SubFolder(string name) : base(name) { }

        public bool IsRecycleBin { get; set; }
    }

    public class ElectronicSignature : IElectronicSignature
    {
        public SignatureStatus Status { get; set; }
        public ITransactionLogEntry SubmitLogEntry { get; set; }
        public ITransactionLogEntry ReviewLogEntry { get; set; }
        public ITransactionLogEntry ApproveLogEntry { get; set; }
        public IEnumerable<Exception> Verify() { return Enumerable.Empty<Exception>(); }
    }

    public class Sequence : DataItem, ISequence
    {
        private ChildCollection m_Children;
        private string m_Instrument, m_Title, m_Server, m_PreferredChannel, m_PreferredReportDefinitionName;
        private Uri m_InstrumentUri;
        private SignatureStatus m_DesignatedSignatureStates;

        public Sequence(string name) : base(name)
        {
            MakeLists();
        }

        private void MakeLists()
        {
            InjectionsInternal = new InjectionList(this);
            ProcessingMethods = new ItemList<IProcessingMethod>(this);
            InstrumentMethods = new ItemList<IInstrumentMethod>(this);
            ReportDefinitionsInternal = new ReportDefinitionList(this);
            m_Children = new ChildCollection(this, InjectionsInternal, ProcessingMethods, InstrumentMethods, ReportDefinitionsInternal,
                new DataPresentationLayoutList(this), new AssociatedFileList(this), new ItemList<IElectronicReport>(this));
            CustomFieldsInternal = new CustomFieldCollection(null);
            CustomFieldValuesInternal = new CustomFieldValueCollection(CustomFieldsInternal);
            ElectronicSignatureInternal = new ElectronicSignature();
            ElectronicReports = new List<IElectronicReport>();
        }

        protected override void CopyState(DataItem original)
        {
            var source = (Sequence)original;
            MakeLists();
            CustomFieldsInternal.CopyFrom(source.CustomFieldsInternal);
            InjectionsInternal.CustomFieldsInternal.CopyFrom(source.InjectionsInternal.CustomFieldsInternal);
            CustomFieldValuesInternal.CopyFrom(source.CustomFieldValuesInternal);
            foreach (var child in source.m_Children.Lists.SelectMany(l => l.Items).ToList())
            {
                child.CopyTo(this, child.Name, CopyOptions.CopyCurrentOnly);
            }
        }

        internal InjectionList InjectionsInternal { get; private set; }
        internal ReportDefinitionList ReportDefinitionsInternal { get; private set; }
        internal CustomFieldCollection CustomFieldsInternal { get; private set; }
        internal CustomFieldValueCollection CustomFieldValuesInternal { get; private set; }
        internal ElectronicSignature ElectronicSignatureInternal { get; private set; }

        public IChildCollection Children { get { return m_Children; } }
        internal override ChildCollection ChildLists { get { return m_Children; } }
        public IInjectionList Injections { get { return InjectionsInternal; } }
        public IProcedure OriginalProcedure { get; internal set; }
        public string Instrument { get { return m_Instrument; } set { Change(() => m_Instrument = value); } }
        public Uri InstrumentUri { get { return m_InstrumentUri; } set { Change(() => m_InstrumentUri = value); } }
        public string Title { get { return m_Title; } set { Change(() => m_Title = value); } }
        public ICustomFieldCollection CustomFields { get { return CustomFieldsInternal; } }
        public ICustomFieldValueCollection CustomFieldValues { get { return CustomFieldValuesInternal; } }
        public string Server { get { return m_Server; } set { Change(() => m_Server = value); } }
        public string PreferredChannel { get { return m_PreferredChannel; } set { Change(() => m_PreferredChannel = value); } }
        public string PreferredReportDefinitionName { get { return m_PreferredReportDefinitionName; } set { Change(() => m_PreferredReportDefinitionName = value); } }
        public IReportDefinition PreferredReportDefinition { get { return ReportDefinitionsInternal[PreferredReportDefinitionName ?? string.Empty]; } }
        public ItemList<IReportDefinition> ReportDefinitions { get { return ReportDefinitionsInternal; } }
        public ItemList<IProcessingMethod> ProcessingMethods { get; private set; }
        public ItemList<IInstrumentMethod> InstrumentMethods { get; private set; }
        public IList<IElectronicReport> ElectronicReports { get; private set; }
        public IElectronicSignature ElectronicSignature { get { return ElectronicSignatureInternal; } }
        public SignatureStatus DesignatedSignatureStates { get { return m_DesignatedSignatureStates; } set { Change(() => m_DesignatedSignatureStates = value); } }
    }

    /// <summary>A sequence's injections, with the injection fields and the sequence's injection custom fields.</summary>
    public class InjectionList : ItemList<IInjection>, IInjectionList
    {
        public InjectionList(DataItem owner) : base(owner)
        {
            CustomFieldsInternal = new CustomFieldCollection(null);
            Fields = new Dictionary<string, IField>(StringComparer.OrdinalIgnoreCase);
            foreach (var field in new[] { Data.Injection.InjectVolumeType, Data.Injection.PositionType })
            {
                Fields.Add(field.Key, new TypedField(field.Key, field.Value));
            }
        }

        internal CustomFieldCollection CustomFieldsInternal { get; private set; }
        public IDictionary<string, IField> Fields { get; private set; }
        public ICustomFieldCollection CustomFields { get { return CustomFieldsInternal; } }

        private class TypedField : IField
        {
            public TypedField(string name, IType type)
            {
                ShortName = LongName = MappingName = name;
                TypeDefinitionCollection = new Dictionary<string, IType> { { name, type } };
            }

            public string ShortName { get; private set; }
            public string LongName { get; private set; }
            public string MappingName { get; private set; }

            public IDictionary<string, IType> TypeDefinitionCollection { get; private set; }
        }
    }

    public class Injection : DataItem, IInjection
    {
        internal static readonly KeyValuePair<string, IType> InjectVolumeType = new KeyValuePair<string, IType>("InjectVolume", new TypeNumeric(new Range<double>(0, 10000), 1, 3, "µl", null));
        internal static readonly KeyValuePair<string, IType> PositionType = new KeyValuePair<string, IType>("Position", new TypeString(64, string.Empty, null));
        private static readonly TypeString s_TextType = new TypeString(256, string.Empty, null);
        private static readonly TypeNumeric s_FactorType = new TypeNumeric(new Range<double>(0, 1e9), 1, 4, null, null);
        private static readonly TypeNumeric s_CodeType = new TypeNumeric(new Range<double>(0, 100), 0, 0, null, null);
        private ChildCollection m_Children;
        private CustomFieldValueCollection m_CustomFieldValues;

        public Injection(string name) : base(name)
        {
            MakeValues();
        }

        public Injection(string name, ISequence sequence) : this(name)
        {
            ApplySampleParentDefaults(sequence, false);
        }

        private void MakeValues()
        {
            InjectTime = new DateTimeOffsetValue(new TypeDateTimeOffset(null, null, null), null);
            Guid = new StringValue(s_TextType, string.Empty);
            InjectVolume = new NumericValue((ITypeNumeric)InjectVolumeType.Value, 1);
            DilutionFactor = new NumericValue(s_FactorType, 1);
            IstdAmount = new NumericValue(s_FactorType, 1);
            Weight = new NumericValue(s_FactorType, 1);
            Type = new NumericValue(s_CodeType, (int)SampleType.Unknown);
            Status = new NumericValue(s_CodeType, (int)InjectionStatus.Single);
            Identification = new StringValue(s_TextType, string.Empty);
            ReplicateId = new StringValue(s_TextType, string.Empty);
            SpikeGroup = new StringValue(s_TextType, string.Empty);
            Category = new StringValue(s_TextType, string.Empty);
            Comment = new StringValue(s_TextType, string.Empty);
            ConcentrationLevel = new StringValue(s_TextType, string.Empty);
            Position = new StringValue((ITypeString)PositionType.Value, string.Empty);
            InstrumentMethodName = new StringValue(s_TextType, string.Empty);
            ProcessingMethodName = new StringValue(s_TextType, string.Empty);
            SignalsInternal = new SignalList(this);
            SpectralFieldsInternal = new SpectralFieldList(this);
            MSRawItemsInternal = new MSRawItemList(this);
            m_Children = new ChildCollection(this, SignalsInternal, SpectralFieldsInternal, MSRawItemsInternal);
            m_CustomFieldValues = null;
        }

        protected override void CopyState(DataItem original)
        {
            var source = (Injection)original;
            MakeValues();
            foreach (var pair in new[]
            {
                Tuple.Create((IValue)InjectVolume, (IValue)source.InjectVolume), Tuple.Create((IValue)DilutionFactor, (IValue)source.DilutionFactor),
                Tuple.Create((IValue)IstdAmount, (IValue)source.IstdAmount), Tuple.Create((IValue)Weight, (IValue)source.Weight),
                Tuple.Create((IValue)Type, (IValue)source.Type), Tuple.Create((IValue)Status, (IValue)source.Status),
                Tuple.Create((IValue)Identification, (IValue)source.Identification), Tuple.Create((IValue)ReplicateId, (IValue)source.ReplicateId),
                Tuple.Create((IValue)SpikeGroup, (IValue)source.SpikeGroup), Tuple.Create((IValue)Category, (IValue)source.Category),
                Tuple.Create((IValue)Comment, (IValue)source.Comment), Tuple.Create((IValue)ConcentrationLevel, (IValue)source.ConcentrationLevel),
                Tuple.Create((IValue)Position, (IValue)source.Position), Tuple.Create((IValue)InstrumentMethodName, (IValue)source.InstrumentMethodName),
                Tuple.Create((IValue)ProcessingMethodName, (IValue)source.ProcessingMethodName)
            })
            {
                CustomFieldValueCollection.CopyValue(pair.Item2, pair.Item1);
            }
            m_CopiedValues = source.CustomFieldValuesInternal;
        }

        private CustomFieldValueCollection m_CopiedValues;

        /// <summary>The values of the injection custom fields of the sequence the injection is in.</summary>
        internal CustomFieldValueCollection CustomFieldValuesInternal
        {
            get
            {
                var sequence = Parent as Sequence;
                var fields = sequence != null ? sequence.InjectionsInternal.CustomFieldsInternal : null;
                if (m_CustomFieldValues == null || (fields != null && m_CustomFieldValues.Fields != fields))
                {
                    m_CustomFieldValues = new CustomFieldValueCollection(fields ?? new CustomFieldCollection(null));
                    if (m_CopiedValues != null) m_CustomFieldValues.CopyFrom(m_CopiedValues);
                    m_CopiedValues = null;
                }
                return m_CustomFieldValues;
            }
        }

        internal SignalList SignalsInternal { get; private set; }
        internal SpectralFieldList SpectralFieldsInternal { get; private set; }
        internal MSRawItemList MSRawItemsInternal { get; private set; }

        public IChildCollection Children { get { return m_Children; } }
        internal override ChildCollection ChildLists { get { return m_Children; } }
        public IDateTimeOffsetValue InjectTime { get; private set; }
        public IAuditTrail AuditTrail { get { return null; } }
        public ISignalList Signals { get { return SignalsInternal; } }
        public ISpectralFieldList SpectralFields { get { return SpectralFieldsInternal; } }
        public IMSRawItemList MSRawItems { get { return MSRawItemsInternal; } }
        public IStringValue Guid { get; private set; }
        public ICustomFieldValueCollection CustomFieldValues { get { return CustomFieldValuesInternal; } }
        public INumericValue InjectVolume { get; private set; }
        public INumericValue DilutionFactor { get; private set; }
        public INumericValue IstdAmount { get; private set; }
        public INumericValue Weight { get; private set; }
        public INumericValue Type { get; private set; }
        public INumericValue Status { get; private set; }
        public IStringValue Identification { get; private set; }
        public IStringValue ReplicateId { get; private set; }
        public IStringValue SpikeGroup { get; private set; }
        public IStringValue Category { get; private set; }
        public IStringValue Comment { get; private set; }
        public IStringValue ConcentrationLevel { get; private set; }
        public IStringValue Position { get; private set; }
        public IStringValue InstrumentMethodName { get; private set; }
        /// <summary>The instrument method of the injection's sequence that InstrumentMethodName names.</summary>
        public IInstrumentMethod InstrumentMethod { get { var sequence = Parent as Sequence; return sequence == null ? null : sequence.InstrumentMethods[InstrumentMethodName.Value]; } }
        public IStringValue ProcessingMethodName { get; private set; }
        public bool SingleInjectionLocked { get { return false; } }
        public ITransactionLogEntry SingleInjectionLockLogEntry { get { return null; } }

        public IProcessingMethod ProcessingMethod
        {
            get
            {
                var sequence = Parent as Sequence;
                return sequence == null ? null : sequence.ProcessingMethods[ProcessingMethodName.Value ?? string.Empty];
            }
        }

        /// <summary>Takes the sequence's defaults: its processing method (the first), and the values of the injection before it.</summary>
        public void ApplySampleParentDefaults(ISampleParent parent, bool adjustValue)
        {
            var sequence = parent as Sequence;
            if (sequence == null) return;
            if (string.IsNullOrEmpty(ProcessingMethodName.Value) && sequence.ProcessingMethods.Count > 0)
            {
                ProcessingMethodName.Value = sequence.ProcessingMethods[0].Name;
            }
            var last = sequence.InjectionsInternal.LastOrDefault(i => i != this) as Injection;
            if (last != null)
            {
                InjectVolume.Value = last.InjectVolume.Value;
                InstrumentMethodName.Value = last.InstrumentMethodName.Value;
                if (adjustValue || string.IsNullOrEmpty(ProcessingMethodName.Value)) ProcessingMethodName.Value = last.ProcessingMethodName.Value;
            }
        }
    }

    public class Retention : IRetention
    {
        public double? RetentionTime { get; set; }
        public double? WindowWidth { get; set; }
    }

    public class Component : IComponent
    {
        private static readonly TypeString s_TextType = new TypeString(256, string.Empty, null);

        public Component(string name, string channel, ComponentList list) : this(name, channel)
        {
            CustomFieldValues = new CustomFieldValueCollection(list.CustomFieldsInternal);
            ConcentrationValues = new CustomFieldValueCollection(list.ConcentrationLevelsInternal);
        }

        /// <summary>A component identified on a channel, outside any processing method.</summary>
        public Component(string name, string channel)
        {
            Id = System.Guid.NewGuid();
            Name = new StringValue(s_TextType, name);
            Channel = new StringValue(s_TextType, channel);
            Comment = new StringValue(s_TextType, string.Empty);
            Retention = new Retention();
        }

        public Guid Id { get; private set; }
        public IStringValue Name { get; private set; }
        public IStringValue Channel { get; private set; }
        public IStringValue Comment { get; private set; }
        public IRetention Retention { get; private set; }
        public ICustomFieldValueCollection CustomFieldValues { get; private set; }
        public ICustomFieldValueCollection ConcentrationValues { get; private set; }
    }

    public class ComponentList : List<IComponent>, IComponentList, IPeakIdentificationList
    {
        public ComponentList()
        {
            CustomFieldsInternal = new CustomFieldCollection(null);
            ConcentrationLevelsInternal = new ConcentrationLevelCollection();
        }

        internal CustomFieldCollection CustomFieldsInternal { get; private set; }
        internal ConcentrationLevelCollection ConcentrationLevelsInternal { get; private set; }
        public IConcentrationLevelCollection ConcentrationLevelCollection { get { return ConcentrationLevelsInternal; } }
        public ICustomFieldCollection CustomFieldCollection { get { return CustomFieldsInternal; } }
    }

    /// <summary>A processing method: its components (peak identification table).</summary>
    public class ProcessingMethodItem : DataItem, IProcessingMethod
    {
        private static readonly TypeString s_TextType = new TypeString(256, string.Empty, null);

        public ProcessingMethodItem(string name, string title) : base(name)
        {
            ComponentsInternal = new ComponentList();
            Title = new StringValue(s_TextType, title);
        }

        protected override void CopyState(DataItem original)
        {
            var source = (ProcessingMethodItem)original;
            ComponentsInternal = new ComponentList();
            foreach (var component in source.ComponentsInternal)
            {
                ComponentsInternal.Add(new Component(component.Name.Value, ((Component)component).Channel.Value, ComponentsInternal));
            }
            Title = new StringValue(s_TextType, source.Title.Value);
        }

        internal ComponentList ComponentsInternal { get; private set; }
        public IComponentList Components { get { return ComponentsInternal; } }
        public IStringValue Title { get; private set; }
    }

    /// <summary>A workflow (eWorkflow): how a sequence is made for an instrument.</summary>
    public partial class Procedure : FolderBase, IProcedure
    {
        private static readonly TypeString s_TextType = new TypeString(64, string.Empty, null);
        private string m_Description;
        private bool m_ShowDescriptionAtLaunch;
        private ProcedureState m_State;

        public Procedure(string name, string type) : base(name)
        {
            Type = new StringValue(s_TextType, type);
            Tags = new List<string>();
        }

        public string Description { get { return m_Description; } set { Change(() => m_Description = value); } }
        public bool ShowDescriptionAtLaunch { get { return m_ShowDescriptionAtLaunch; } set { Change(() => m_ShowDescriptionAtLaunch = value); } }
        public ProcedureState State { get { return m_State; } set { Change(() => m_State = value); } }
        public IStringValue Type { get; private set; }
        public IList<string> Tags { get; private set; }
    }
}

namespace Dionex.Chromeleon.Data.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>The kinds of data items: interface, display name and plural.</summary>
    public class ItemTypeCollection
    {
        public class ItemTypeInfo
        {
            public ItemTypeInfo(Type interfaceType, string name, string pluralName)
            {
                InterfaceType = interfaceType;
                Name = name;
                PluralName = pluralName;
            }

            public Type InterfaceType { get; private set; }
            public string Name { get; private set; }
            public string PluralName { get; private set; }
        }

        private static readonly ItemTypeInfo[] s_Types =
        {
            new ItemTypeInfo(typeof(IDataSourceHost), "Data Vault Server", "Data Vault Servers"),
            new ItemTypeInfo(typeof(IDataSource), "Data Vault", "Data Vaults"),
            new ItemTypeInfo(typeof(IProcedure), "eWorkflow", "eWorkflows"),
            new ItemTypeInfo(typeof(IFolder), "Folder", "Folders"),
            new ItemTypeInfo(typeof(ISequence), "Sequence", "Sequences"),
            new ItemTypeInfo(typeof(IInjection), "Injection", "Injections"),
            new ItemTypeInfo(typeof(IProcessingMethod), "Processing Method", "Processing Methods"),
            new ItemTypeInfo(typeof(IInstrumentMethod), "Instrument Method", "Instrument Methods"),
            new ItemTypeInfo(typeof(IInjectionQueryDataItem), "Query", "Queries"),
            new ItemTypeInfo(typeof(IReportDefinition), "Report Template", "Report Templates"),
            new ItemTypeInfo(typeof(IDataPresentationLayout), "View Settings", "View Settings"),
            new ItemTypeInfo(typeof(IAssociatedFile), "File", "Files"),
            new ItemTypeInfo(typeof(IElectronicReport), "Electronic Report", "Electronic Reports"),
            new ItemTypeInfo(typeof(ISignal), "Signal", "Signals"),
            new ItemTypeInfo(typeof(ISpectralField), "Spectral Field", "Spectral Fields"),
            new ItemTypeInfo(typeof(IMSRawItem), "MS Raw Data", "MS Raw Data"),
            new ItemTypeInfo(typeof(IComponent), "Component", "Components"),
            new ItemTypeInfo(typeof(IChromatogram), "Chromatogram", "Chromatograms"),
            new ItemTypeInfo(typeof(ISpectraLibrary), "Spectra Library", "Spectra Libraries"),
            new ItemTypeInfo(typeof(ILibrarySpectrum), "Library Spectrum", "Library Spectra"),
            new ItemTypeInfo(typeof(IReferenceSpectrum), "Reference Spectrum", "Reference Spectra"),
        };

        public static readonly ItemTypeCollection KnownTypes = new ItemTypeCollection();

        /// <summary>The kind of an item interface or of a class that implements one.</summary>
        public ItemTypeInfo this[Type type]
        {
            get
            {
                var info = s_Types.FirstOrDefault(t => t.InterfaceType == type) ?? s_Types.FirstOrDefault(t => t.InterfaceType.IsAssignableFrom(type));
                if (info == null) throw new KeyNotFoundException(string.Format("{0} is no kind of data item.", type));
                return info;
            }
        }
    }
}
