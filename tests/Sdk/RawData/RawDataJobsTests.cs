/*
 * Tests reading injection raw data through the SDK: signal points and metadata, a chromatogram,
 * spectral fields, a spectra library and the MS raw item's header and file. It also tests raw-data
 * export and sequence renaming. Each test goes through the imported LoggedOn.Run as analyst or
 * admin and fetches items with Get. Most tests work on the injection at Standard. Expected content
 * is read from files under the data source assembly's folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Xunit;
using static Brimerel.Tests.Sdk.LoggedOn;

namespace Brimerel.Tests.Sdk.RawData
{
    /// <summary>The raw data jobs over the data stand-in's raw data (DataVaults/RawData.xml and the files under RawData/).</summary>
    [Collection(SdkScopeCollection.Name)]
    public class RawDataJobsTests
    {
        /// <summary>
        /// %20 encodes the space in the injection name Standard 1.
        /// </summary>
        private const string Standard = "chrom://localhost/ChromeleonLocal/Data/Calibration/Standard%201";

        private static string DataFolderFile(string name)
        {
            // The path is built from the data source assembly's location, so it follows wherever
            // that assembly is loaded from.
            return Path.Combine(Path.GetDirectoryName(typeof(Dionex.Chromeleon.Data.DataSourceManager).Assembly.Location), "DataVaults", "RawData", name);
        }

        [Fact]
        public void ReadsSignalDataPointsAndMetadata()
        {
            Run("analyst", factory =>
            {
                var injection = Get<IInjection>(factory, Standard);
                Assert.Equal(new[] { "UV_VIS_1", "UV_VIS_2" }, injection.Signals.Select(s => s.Name));
                var signal = injection.Signals[0];
                var points = signal.DataPoints;
                Assert.Equal(101, points.Count);
                // IndexAtOrAfter(3.19) returns 64 because point 64, at 3.2, is the first at or
                // past 3.19.
                Assert.Equal(64, points.IndexAtOrAfter(3.19));
                Assert.Equal(3.2, points[64].X, 6);
                Assert.Equal(120.232, points[64].Y, 6);
                var metadata = signal.Metadata;
                Assert.Equal(101, metadata.DataPointCount);
                Assert.Equal("UV 254 nm", metadata.Label);
                Assert.True(metadata.IsEvaluated);
                // IsEvaluated is per signal: true for UV_VIS_1 and false for UV_VIS_2.
                Assert.False(injection.Signals[1].Metadata.IsEvaluated);
                Assert.Equal(AuditLevel.Normal, metadata.Level);
                Assert.Equal("mAU", metadata.SignalAxis.Unit);
                Assert.Equal(120.232, metadata.SignalAxis.Max, 6);
                Assert.Equal(0.05, metadata.StepMin, 6);
                Assert.Same(injection, signal.Injection);
                return 0;
            });
        }

        [Fact]
        public void ReadsTheChromatogramOfAnInjection()
        {
            Run("analyst", factory =>
            {
                var injection = Get<IInjection>(factory, Standard);
                // Signals[1] is UV_VIS_2, whose chromatogram holds 51 points against the first
                // signal's 101.
                var chromatogram = injection.Signals[1].Chromatogram;
                Assert.Same(injection, chromatogram.Injection);
                Assert.Equal("UV_VIS_2", chromatogram.Metadata.ChannelName);
                Assert.Equal(51, chromatogram.DataPoints.Count);
                Assert.Equal(54.232, chromatogram.DataPoints.Max(p => p.Y), 6);
                return 0;
            });
        }

        [Fact]
        public void ReadsSpectraOfASpectralFieldAndOfASpectraLibrary()
        {
            Run("analyst", factory =>
            {
                var field = Get<IInjection>(factory, Standard).SpectralFields.Single();
                Assert.Equal(new[] { 1.7, 1.8, 3.1, 3.2 }, field.RetentionTimes);
                // Over the times 1.7, 1.8, 3.1 and 3.2, IndexAtOrBefore(3.15) gives 2, the last
                // index not past 3.15. Indices 1 and 3 select the spectra at 1.8 and 3.2.
                Assert.Equal(2, field.IndexAtOrBefore(3.15));
                var spectrum = field[3];
                Assert.Equal(11, spectrum.Count);
                Assert.Equal("nm", spectrum.ScanAxis.Unit);
                Assert.Equal(Brimerel.Chromeleon.Sdk.Interfaces.RawData.DetectorType.UV, field.Metadata.DetectorType);
                Assert.Equal(new[] { 1.8, 3.2 }, field.GetSpectra(new[] { 1, 3 }).Select(s => s.RetentionTime));

                var library = Get<ISpectraLibrary>(factory, "chrom://localhost/ChromeleonLocal/UV%20Library");
                Assert.Equal("Caffeine assay UV spectra", library.Title);
                Assert.Equal(new[] { "Theobromine", "Caffeine" }, library.Spectra.Select(s => s.Title));
                var caffeine = library.Spectra[1];
                // The library's Caffeine spectrum must share the scan positions of the field
                // spectrum at index 3.
                Assert.Equal(spectrum.Select(p => p.X), caffeine.Select(p => p.X));
                Assert.Equal("water", caffeine.AdditionalMetadata.Single(m => m.Name == "solvent").StringValue);
                Assert.Equal("DAD", caffeine.DetectorDevice);
                return 0;
            });
        }

        [Fact]
        public void ReadsTheMsRawItemHeaderAndWritesItsFileOut()
        {
            Run("analyst", factory =>
            {
                var msRaw = Get<IInjection>(factory, Standard).MsRawItems.Single();
                var header = msRaw.FileHeader;
                Assert.True(header.HasMsDetector);
                Assert.Equal(1, header.FirstSpectrum);
                Assert.Equal(5, header.LastSpectrum);
                Assert.Equal(138.1, header.LowMass, 6);
                Assert.Equal(195.1, header.HighMass, 6);
                Assert.Equal(48200, header.MaxIntensity);
                Assert.Equal(MsToleranceUnits.MilliMassUnits, header.ToleranceUnit);
                Assert.Equal(new[] { "TIC", "BPC", "SIM_195" }, header.ChannelLabels);
                Assert.Equal(Brimerel.Chromeleon.Sdk.Interfaces.RawData.DetectorType.MS, msRaw.Metadata.DetectorType);

                var shipped = File.ReadAllBytes(DataFolderFile("Standard1.msraw"));
                // Both the retrieved file and the stream written below must equal the stored
                // Standard1.msraw byte for byte.
                Assert.Equal(shipped, File.ReadAllBytes(msRaw.RetrieveFilePathAsync().Result));
                using (var stream = new MemoryStream())
                {
                    // Disposing the writer flushes it and closes the stream, but
                    // MemoryStream.ToArray still works after closing.
                    using (var writer = new BinaryWriter(stream))
                    {
                        msRaw.WriteBinaryDataTo(writer);
                    }
                    Assert.Equal(shipped, stream.ToArray());
                }
                return 0;
            });
        }

        [Fact]
        public void ExportsRawDataOnlyWithThePrivilege()
        {
            // A unique temp name keeps runs apart. File.Delete in finally does not throw when the
            // refused export wrote nothing.
            var file = Path.Combine(Path.GetTempPath(), "RawDataJobsTests-" + Guid.NewGuid() + ".txt");
            try
            {
                // As analyst, the export throws ExportMissingPrivilegeException and leaves no
                // file. As admin, the second signal is exported.
                Run("analyst", factory => Assert.Throws<ExportMissingPrivilegeException>(() => Get<IInjection>(factory, Standard).Signals[0].ExportRawData(file)));
                Assert.False(File.Exists(file));

                Run("admin", factory =>
                {
                    Get<IInjection>(factory, Standard).Signals[1].ExportRawData(file);
                    return 0;
                });
                var lines = File.ReadAllLines(file);
                // Expected rows skip lines starting with # and split on spaces. Written rows skip
                // everything through the header starting with Time and split on tabs. Parsing both
                // as invariant doubles compares values, not number formatting.
                var expected = File.ReadAllLines(DataFolderFile("Standard1_UV_VIS_2.txt")).Where(l => !l.StartsWith("#"))
                    .Select(l => l.Split(' ').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToList();
                var written = lines.SkipWhile(l => !l.StartsWith("Time")).Skip(1)
                    .Select(l => l.Split('\t').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToList();
                Assert.Equal(expected, written);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RenamingASequenceWithRawDataNeedsItsOwnPrivilege()
        {
            Run("analyst", factory =>
            {
                var calibration = Get<ISequence>(factory, "chrom://localhost/ChromeleonLocal/Data/Calibration");
                // Analyst cannot rename Calibration but can rename a new, empty sequence moved
                // into Data. The refused rename leaves Calibration's name unchanged.
                Assert.Throws<MissingPrivilegeException>(() => calibration.Name = "Renamed");
                var sequence = factory.CreateSequence("Without raw data");
                Get<IFolder>(factory, "chrom://localhost/ChromeleonLocal/Data").Add(sequence, AddOperation.Move);
                sequence.Name = "Renamed";
                Assert.Equal("Calibration", calibration.Name);
                Assert.Equal("Renamed", sequence.Name);
                return 0;
            });
        }
    }
}
