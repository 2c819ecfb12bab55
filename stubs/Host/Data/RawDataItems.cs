// Stand-in for the host's data layer (Dionex.Chromeleon.Data, Dionex.Chromeleon.Functionality.DataItemUtilities):
// the raw data items of an injection (signals with their chromatogram, spectral fields, MS raw items), spectra
// libraries with their spectra, the connection that hands out a vault's raw files, the channel names of
// injections, and the reading of the raw data from the data folder (RawData.xml beside DataVaults.xml, naming
// the plain files under RawData/).
namespace Dionex.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Dionex.Chromeleon.Data.Common.RawFileService;
    using Dionex.Chromeleon.Data.Interfaces;
    using Dionex.Chromeleon.RawData;

    public partial interface ISignal : IParentItem
    {
        ISignalMetadata Metadata { get; }
        ISignalReader SignalReader { get; }
        IChromatogram Chromatogram { get; }
    }

    public interface IChromatogram : IDataItem
    {
        ISignal Signal { get; }
        ISignalReader SignalReader { get; }
        IInjection Injection { get; }
    }

    public partial interface ISpectralField
    {
        ISpectralFieldMetadata Metadata { get; }
        IEnumerable<double> RetentionTimes { get; }
        ISpectralFieldReader SpectralFieldReader { get; }
    }

    public partial interface IMSRawItem
    {
        IMSRawMetadata Metadata { get; }
        IMSFileHeader FileHeader { get; }
    }

    public interface ISerializableBinaryData
    {
        void WriteBinaryDataTo(BinaryWriter writer);
    }

    public interface ISpectraLibrary : IParentItem
    {
        string Title { get; set; }
        ILibrarySpectraList Spectra { get; }
    }

    public interface ILibrarySpectraList : IItemList<ILibrarySpectrum>, IList<ILibrarySpectrum> { }

    public interface ILibrarySpectrum : IDataItem, ISelfContainedSpectrum
    {
        string Title { get; set; }
    }

    public interface IReferenceSpectrum : IDataItem, ISelfContainedSpectrum { }

    public class LibrarySpectraList : ItemList<ILibrarySpectrum>, ILibrarySpectraList { public LibrarySpectraList(DataItem owner) : base(owner) { } }

    public partial class DataItem
    {
        /// <summary>The connection to the vault the item is stored in; null while it is not stored.</summary>
        public DbConnectionAdapter ConnectionAdapter
        {
            get { var source = DataSourceInternal; return source == null ? null : new DbConnectionAdapter(source); }
        }
    }

    public class DataSourceInfo
    {
        public string Name { get; set; }
    }

    /// <summary>The connection to a data vault and to the file server that keeps its raw files.</summary>
    public class DbConnectionAdapter
    {
        public DbConnectionAdapter(IDataSource dataSource)
        {
            DataSourceInfo = new DataSourceInfo { Name = dataSource.Name };
            RawFileServerClient = new RawFileServerClient();
        }

        public DataSourceInfo DataSourceInfo { get; private set; }
        public RawFileServerClient RawFileServerClient { get; private set; }
    }

    /// <summary>A channel's signal: its points and metadata, and its chromatogram as its child.</summary>
    public class SignalItem : DataItem, ISignal
    {
        private readonly ChildCollection m_Children;

        public SignalItem(string name, SignalFile file) : base(name)
        {
            File = file;
            var chromatograms = new ItemList<IChromatogram>(this);
            m_Children = new ChildCollection(this, chromatograms);
            var chromatogram = new ChromatogramItem(name);
            chromatograms.InsertItem(0, chromatogram);
            chromatogram.AttachTo(this);
        }

        internal SignalFile File { get; private set; }
        public IChildCollection Children { get { return m_Children; } }
        internal override ChildCollection ChildLists { get { return m_Children; } }
        public ISignalMetadata Metadata { get { return File; } }
        public ISignalReader SignalReader { get { return File; } }
        public IChromatogram Chromatogram { get { return (IChromatogram)m_Children[0]; } }
    }

    /// <summary>The chromatogram of a signal (its parent) in an injection.</summary>
    public class ChromatogramItem : DataItem, IChromatogram
    {
        public ChromatogramItem(string name) : base(name) { }

        public ISignal Signal { get { return Parent as ISignal; } }
        public ISignalReader SignalReader { get { return Signal.SignalReader; } }
        public IInjection Injection { get { return Signal == null ? null : Signal.Parent as IInjection; } }
    }

    public class SpectralFieldItem : DataItem, ISpectralField
    {
        public SpectralFieldItem(string name, SpectraFile file) : base(name)
        {
            Reader = new SpectralFieldReader(name, file);
        }

        internal SpectralFieldReader Reader { get; private set; }
        public ISpectralFieldMetadata Metadata { get { return Reader; } }
        public IEnumerable<double> RetentionTimes { get { return Reader.RetentionTimes; } }
        public ISpectralFieldReader SpectralFieldReader { get { return Reader; } }
    }

    /// <summary>An MS raw item: the MS raw file kept by the file server, its scans and header.</summary>
    public class MSRawItem : DataItem, IMSRawItem, ISerializableBinaryData
    {
        private readonly SpectraFile m_File;
        private readonly SpectralFieldReader m_Reader;

        public MSRawItem(string name, string fileId, SpectraFile file) : base(name)
        {
            m_File = file;
            m_Reader = new SpectralFieldReader(name, file);
            FileId = fileId;
            RawFileHash = RawFileServer.Hash(file.Bytes);
            FileTransactionId = Guid.NewGuid();
        }

        public string FileId { get; private set; }
        public string RawFileHash { get; private set; }
        public Guid FileTransactionId { get; private set; }
        public IMSRawMetadata Metadata { get { return m_Reader; } }
        public IMSFileHeader FileHeader { get { return new MSFileHeader(m_File); } }

        /// <summary>Writes the MS raw file's content.</summary>
        public void WriteBinaryDataTo(BinaryWriter writer)
        {
            writer.Write(m_File.Bytes);
        }
    }

    public class SpectraLibraryItem : DataItem, ISpectraLibrary
    {
        private readonly ChildCollection m_Children;
        private string m_Title;

        public SpectraLibraryItem(string name, string title) : base(name)
        {
            m_Title = title;
            SpectraInternal = new LibrarySpectraList(this);
            m_Children = new ChildCollection(this, SpectraInternal);
        }

        internal LibrarySpectraList SpectraInternal { get; private set; }
        public IChildCollection Children { get { return m_Children; } }
        internal override ChildCollection ChildLists { get { return m_Children; } }
        public string Title { get { return m_Title; } set { Change(() => m_Title = value); } }
        public ILibrarySpectraList Spectra { get { return SpectraInternal; } }
    }

    /// <summary>A spectrum of a library, with the facts of the detector it was taken with.</summary>
    public class LibrarySpectrumItem : DataItem, ILibrarySpectrum
    {
        private readonly Spectrum m_Spectrum;
        private string m_Title;

        public LibrarySpectrumItem(string name, Spectrum spectrum, SpectraFile file) : base(name)
        {
            m_Spectrum = spectrum;
            string title;
            m_Title = spectrum.Values.TryGetValue("title", out title) ? title : name;
            DetectorDevice = file.Header("detectorDevice");
            TimeUnit = file.Header("timeUnit") ?? "min";
            var steps = spectrum.Zip(spectrum.Skip(1), (a, b) => b.X - a.X).ToList();
            StepMin = steps.DefaultIfEmpty().Min();
            StepMax = steps.DefaultIfEmpty().Max();
        }

        public string Title { get { return m_Title; } set { Change(() => m_Title = value); } }
        public string DetectorDevice { get; private set; }
        public double StepMax { get; private set; }
        public double StepMin { get; private set; }
        public string TimeUnit { get; private set; }
        public Wintellect.PowerCollections.ReadOnlyDictionaryBase<string, IMetadataItem> AdditionalMetadata { get { return m_Spectrum.AdditionalMetadata; } }
        public double RetentionTime { get { return m_Spectrum.RetentionTime; } }
        public IAxis ScanAxis { get { return m_Spectrum.ScanAxis; } }
        public IAxis SignalAxis { get { return m_Spectrum.SignalAxis; } }
        public double? IntegrationTime { get { return m_Spectrum.IntegrationTime; } }
        public double? ReferenceScanAxisValue { get { return m_Spectrum.ReferenceScanAxisValue; } }
        public double? ReferenceBandwidth { get { return m_Spectrum.ReferenceBandwidth; } }
        public string Comment { get { return m_Spectrum.Comment; } }
        public int Count { get { return m_Spectrum.Count; } }
        public DataPoint this[int index] { get { return m_Spectrum[index]; } }
        public int IndexAtOrBefore(double x) { return m_Spectrum.IndexAtOrBefore(x); }
        public int IndexAtOrAfter(double x) { return m_Spectrum.IndexAtOrAfter(x); }
        public IEnumerator<DataPoint> GetEnumerator() { return m_Spectrum.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Reads RawData.xml beside the data folder's content file: the raw data of injections (signals, spectral fields,
    /// MS raw items) and spectra libraries, each naming its plain file under the data folder.
    /// </summary>
    internal static class RawDataFiles
    {
        internal static void Read(DataSourceManager manager, string contentFile)
        {
            var folder = Path.GetDirectoryName(contentFile);
            var index = Path.Combine(folder, "RawData.xml");
            if (!System.IO.File.Exists(index)) return;
            foreach (var element in XDocument.Load(index).Root.Elements())
            {
                var file = Path.Combine(folder, (string)element.Attribute("file") ?? string.Empty);
                if (element.Name.LocalName == "spectraLibrary")
                {
                    var library = new SpectraLibraryItem((string)element.Attribute("name"), (string)element.Attribute("title"));
                    var spectra = new SpectraFile(file);
                    foreach (var spectrum in spectra.Spectra)
                    {
                        string title;
                        var name = spectrum.Values.TryGetValue("title", out title) ? title : spectrum.RetentionTime.ToString(CultureInfo.InvariantCulture);
                        Place(new LibrarySpectrumItem(name, spectrum, spectra), library);
                    }
                    Place(library, (DataItem)manager.GetItem(new Uri((string)element.Attribute("parent"))));
                    continue;
                }
                var injection = (DataItem)manager.GetItem(new Uri((string)element.Attribute("url")));
                foreach (var item in element.Elements())
                {
                    var name = (string)item.Attribute("name");
                    var itemFile = Path.Combine(folder, (string)item.Attribute("file"));
                    switch (item.Name.LocalName)
                    {
                        case "signal":
                            var facts = item.Attributes().Where(a => a.Name != "name" && a.Name != "file").ToDictionary(a => a.Name.LocalName, a => a.Value);
                            Place(new SignalItem(name, new SignalFile(itemFile, name, facts)), injection);
                            break;
                        case "spectralField":
                            Place(new SpectralFieldItem(name, new SpectraFile(itemFile)), injection);
                            break;
                        case "msRaw":
                            var raw = new MSRawItem(name, Path.GetFileName(itemFile), new SpectraFile(itemFile));
                            Place(raw, injection);
                            RawFileServer.Store(injection.DataSource.Name, raw.FileId, System.IO.File.ReadAllBytes(itemFile));
                            break;
                    }
                }
            }
        }

        private static void Place(DataItem item, DataItem parent)
        {
            var list = parent.ListFor(item);
            list.InsertItem(list.Count, item);
            item.AttachTo(parent);
        }
    }
}

namespace Dionex.Chromeleon.Functionality.DataItemUtilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dionex.Chromeleon.Data;

    /// <summary>
    /// Which channels to list: the low four bits restrict (evaluation channels only, MS channels only), the bits above
    /// them admit kinds of implicit channels (virtual channels). Callers name the restricting bits in two ways.
    /// </summary>
    [Flags]
    public enum ChannelContext
    {
        None = 0,
        Evaluation = 1,
        EvaluationChannels = Evaluation,
        OnlyMs = 2,
        MsChannel = OnlyMs,
        VirtualChannels = 0x10,
        AllImplicitChannelContext = ~0xF
    }

    public static partial class ChannelHelpers
    {
        /// <summary>The channels of an injection: its signals and the channels of its MS raw items, as the context admits them.</summary>
        public static IEnumerable<string> GetAvailableChannelNames(IInjection injection, ChannelContext context)
        {
            var msChannels = injection.MSRawItems.SelectMany(m => m.FileHeader.ChannelLabels);
            if ((context & ChannelContext.OnlyMs) != 0) return msChannels.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            var signals = injection.Signals.Where(s =>
                ((context & ChannelContext.Evaluation) == 0 || s.Metadata.IsEvaluated) &&
                ((context & ChannelContext.VirtualChannels) != 0 || !s.Metadata.IsVirtualChannel));
            return signals.Select(s => s.Name).Concat(msChannels).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>The channels of any of the injections.</summary>
        public static IEnumerable<string> GetAvailableChannelNames(IEnumerable<IInjection> injections, ChannelContext context)
        {
            return injections.SelectMany(i => GetAvailableChannelNames(i, context)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
