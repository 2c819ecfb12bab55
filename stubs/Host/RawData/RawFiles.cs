// Stand-in for the host's raw file server client (Dionex.Chromeleon.Data.Common.RawFileService) and the MS
// file header (Dionex.Chromeleon.Data.Interfaces): the raw files of the data vaults are kept by the file
// server; a client asks for one by its identification (vault, file id, content hash) inside an operation
// scope and gets it copied to a local cache folder; the header is read from the MS raw file's spectra.
namespace Dionex.Chromeleon.Data.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Dionex.Chromeleon.RawData;

    public enum MSToleranceUnit { Amu, Mmu, Ppm }

    public interface IMSFileHeader
    {
        bool HasMSDetector { get; }
        IList<string> AutoFilters { get; }
        IList<double> RetentionTimes { get; }
        int FirstSpectrum { get; }
        int LastSpectrum { get; }
        double StartTime { get; }
        double EndTime { get; }
        double LowMass { get; }
        double HighMass { get; }
        double MassResolution { get; }
        double ExpectedRuntime { get; }
        double MaxIntegratedIntensity { get; }
        int MaxIntensity { get; }
        MSToleranceUnit ToleranceUnit { get; }
        string Name { get; }
        string Model { get; }
        string SerialNumber { get; }
        string SoftwareVersion { get; }
        string HardwareVersion { get; }
        IList<string> ChannelLabels { get; }
    }

    /// <summary>The header of an MS raw file: its instrument facts from the file's header lines, its ranges from its scans.</summary>
    public class MSFileHeader : IMSFileHeader
    {
        private readonly SpectraFile m_File;

        public MSFileHeader(SpectraFile file)
        {
            m_File = file;
            var scans = file.Spectra.OrderBy(s => s.RetentionTime).ToList();
            RetentionTimes = scans.Select(s => s.RetentionTime).ToList();
            FirstSpectrum = scans.Count == 0 ? 0 : 1;
            LastSpectrum = scans.Count;
            StartTime = RetentionTimes.DefaultIfEmpty().Min();
            EndTime = RetentionTimes.DefaultIfEmpty().Max();
            var points = scans.SelectMany(s => s).ToList();
            LowMass = points.Select(p => p.X).DefaultIfEmpty().Min();
            HighMass = points.Select(p => p.X).DefaultIfEmpty().Max();
            MaxIntensity = (int)points.Select(p => p.Y).DefaultIfEmpty().Max();
            MaxIntegratedIntensity = scans.Select(s => s.Sum(p => p.Y)).DefaultIfEmpty().Max();
        }

        private string Header(string key) { return m_File.Header(key) ?? string.Empty; }

        private IList<string> List(string key) { return Header(key).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList(); }

        private double Number(string key) { return double.Parse(m_File.Header(key) ?? "0", CultureInfo.InvariantCulture); }

        public bool HasMSDetector { get { return string.Equals(Header("detectorType"), "MS", StringComparison.OrdinalIgnoreCase); } }
        public IList<string> AutoFilters { get { return List("autoFilters"); } }
        public IList<double> RetentionTimes { get; private set; }
        public int FirstSpectrum { get; private set; }
        public int LastSpectrum { get; private set; }
        public double StartTime { get; private set; }
        public double EndTime { get; private set; }
        public double LowMass { get; private set; }
        public double HighMass { get; private set; }
        public double MassResolution { get { return Number("massResolution"); } }
        public double ExpectedRuntime { get { return Number("expectedRuntime"); } }
        public double MaxIntegratedIntensity { get; private set; }
        public int MaxIntensity { get; private set; }
        public MSToleranceUnit ToleranceUnit { get { return (MSToleranceUnit)Enum.Parse(typeof(MSToleranceUnit), m_File.Header("toleranceUnit") ?? "Amu", true); } }
        public string Name { get { return Header("name"); } }
        public string Model { get { return Header("model"); } }
        public string SerialNumber { get { return Header("serialNumber"); } }
        public string SoftwareVersion { get { return Header("softwareVersion"); } }
        public string HardwareVersion { get { return Header("hardwareVersion"); } }
        public IList<string> ChannelLabels { get { return List("channelLabels"); } }
    }
}

namespace Dionex.Chromeleon.Data.Common.RawFileService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;

    /// <summary>Names a raw file kept by the file server.</summary>
    public class FileIdentification
    {
        public enum FileTypeEx { Data, MsDev }

        public FileIdentification(string dataSourceName, string fileId, string hash, FileTypeEx fileType)
        {
            DataSourceName = dataSourceName;
            FileId = fileId;
            Hash = hash;
        }

        public string DataSourceName { get; private set; }
        public string FileId { get; private set; }
        public string Hash { get; private set; }
    }

    public interface IFileInformation
    {
        string Location { get; }
        long Length { get; }
    }

    public class FileInformation : IFileInformation
    {
        public string Location { get; set; }
        public long Length { get; set; }
    }

    /// <summary>The file operations of this thread run inside a scope.</summary>
    public sealed class RawFileOperationScope : IDisposable
    {
        [ThreadStatic]
        private static int s_Open;
        private bool m_Disposed;

        public RawFileOperationScope()
        {
            s_Open++;
        }

        internal static bool IsOpen { get { return s_Open > 0; } }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            s_Open--;
        }
    }

    /// <summary>The raw files kept by the file server, by vault and file id (the data items register theirs when read).</summary>
    public static class RawFileServer
    {
        private static readonly Dictionary<string, byte[]> s_Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public static string Hash(byte[] content)
        {
            using (var sha = SHA1.Create())
            {
                return string.Concat(sha.ComputeHash(content).Select(b => b.ToString("x2")));
            }
        }

        public static void Store(string dataSourceName, string fileId, byte[] content)
        {
            lock (s_Files) s_Files[dataSourceName + "/" + fileId] = content;
        }

        internal static byte[] Find(FileIdentification identification)
        {
            byte[] content;
            lock (s_Files) s_Files.TryGetValue(identification.DataSourceName + "/" + identification.FileId, out content);
            return content;
        }
    }

    /// <summary>A client of the file server: hands out the files it keeps, copied to this machine's cache folder.</summary>
    public class RawFileServerClient
    {
        /// <summary>The file as a local file (copied to the cache folder when asked for or not there yet).</summary>
        public IFileInformation GetFileInfo(FileIdentification identification, Guid transactionId, bool copyToLocal, bool exclusive)
        {
            if (!RawFileOperationScope.IsOpen) throw new InvalidOperationException("Raw file operations need a RawFileOperationScope.");
            var content = RawFileServer.Find(identification);
            if (content == null || !string.Equals(RawFileServer.Hash(content), identification.Hash, StringComparison.OrdinalIgnoreCase))
            {
                throw new FileNotFoundException(string.Format("The file server keeps no file {0} of {1} with this content.", identification.FileId, identification.DataSourceName));
            }
            var folder = Path.Combine(Path.GetTempPath(), "BrimerelRawFiles", identification.DataSourceName);
            var location = Path.Combine(folder, identification.FileId);
            if (copyToLocal || !File.Exists(location))
            {
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(location, content);
            }
            return new FileInformation { Location = location, Length = content.Length };
        }
    }
}
