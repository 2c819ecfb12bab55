// Example of the SDK's raw data: an injection's signals with their data points and metadata, its chromatogram,
// a spectrum of its spectral field, a library spectrum, an MS raw item's header and file, and the raw data
// export (refused to the analyst, who lacks the export privilege), over the data stand-in's raw data
// (stubs/Host/Data/DataVaults/RawData.xml).
using System;
using System.IO;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;

namespace Brimerel.Chromeleon.SdkExample
{
    internal static class RawDataExample
    {
        /// <summary>
        /// Reads the raw data of Standard 1 in the Calibration sequence as analyst, then switches
        /// to admin for the export that the analyst is refused.
        /// </summary>
        public static void Run()
        {
            var logon = CmSdk.Logon;
            logon.DoSilentLogon("analyst", "analyst", logon.AvailableRoles.Single(r => r.Name == "Analyst"));
            var factory = CmSdk.GetItemFactory();
            IInjection injection;
            // %20 encodes the space in Standard 1; the injection is addressed by its path under
            // Data/Calibration.
            factory.TryGetItem(new Uri("chrom://localhost/ChromeleonLocal/Data/Calibration/Standard%201"), out injection);
            foreach (var signal in injection.Signals)
            {
                var metadata = signal.Metadata;
                var points = signal.DataPoints;
                // {5}, the time axis unit, is used after both the minimum and the maximum time.
                Console.WriteLine("Signal {0} ({1}, {2}): {3} points, {4} {5} .. {6} {5}, {7} up to {8} {9}", signal.Name, metadata.Label, metadata.DetectorDevice,
                    metadata.DataPointCount, metadata.TimeAxis.Min, metadata.TimeAxis.Unit, metadata.TimeAxis.Max, metadata.SignalAxis.Quantity, metadata.SignalAxis.Max, metadata.SignalAxis.Unit);
                // Sorting by Y in descending order and taking the first point gives the highest
                // one. On a tie it gives the earliest point, because OrderByDescending is stable.
                // First throws for a signal with no points.
                var apex = points.OrderByDescending(p => p.Y).First();
                Console.WriteLine("  highest point at {0} min: {1}; point at or after 3.2 min: #{2}", apex.X, apex.Y, points.IndexAtOrAfter(3.2));
            }
            var chromatogram = injection.Signals[0].Chromatogram;
            Console.WriteLine("Chromatogram {0} of {1}: {2} points", chromatogram.Name, chromatogram.Injection.Name, chromatogram.DataPoints.Count);

            var field = injection.SpectralFields[0];
            // The index found for 3.2 min picks the spectrum through the field's indexer.
            var spectrum = field[field.IndexAtOrAfter(3.2)];
            Console.WriteLine("Spectral field {0} ({1}): {2} spectra at {3}", field.Name, field.Metadata.DetectorDevice, field.Count, string.Join(", ", field.RetentionTimes));
            Console.WriteLine("  spectrum at {0} min: {1} points {2} .. {3} {4}, highest {5} {6}", spectrum.RetentionTime, spectrum.Count, spectrum.ScanAxis.Min,
                spectrum.ScanAxis.Max, spectrum.ScanAxis.Unit, spectrum.Max(p => p.Y), spectrum.SignalAxis.Unit);

            ISpectraLibrary library;
            factory.TryGetItem(new Uri("chrom://localhost/ChromeleonLocal/UV%20Library"), out library);
            var caffeine = library.Spectra.Single(s => s.Title == "Caffeine");
            Console.WriteLine("Library {0}: {1}; {2} at {3} min, {4} points, {5}", library.Title, string.Join(", ", library.Spectra.Select(s => s.Title)),
                caffeine.Title, caffeine.RetentionTime, caffeine.Count, string.Join(", ", caffeine.AdditionalMetadata.Select(m => m.Name + "=" + m.StringValue)));

            var msRaw = injection.MsRawItems[0];
            var header = msRaw.FileHeader;
            Console.WriteLine("MS raw item {0}: {1} {2} ({3}), scans {4}..{5}, {6} .. {7} min, m/z {8} .. {9}, channels {10}", msRaw.Name, header.Model, header.Name,
                header.SerialNumber, header.FirstSpectrum, header.LastSpectrum, header.StartTime, header.EndTime, header.LowMass, header.HighMass, string.Join(", ", header.ChannelLabels));
            // Result blocks until the path is known and wraps any failure in an
            // AggregateException.
            var path = msRaw.RetrieveFilePathAsync().Result;
            var copy = Path.Combine(Path.GetTempPath(), "Standard1-copy.msraw");
            // Disposing the writer flushes and closes the file before FileInfo reads its length,
            // so the printed size is that of the whole written copy.
            using (var writer = new BinaryWriter(File.Create(copy)))
            {
                msRaw.WriteBinaryDataTo(writer);
            }
            Console.WriteLine("  file at {0} ({1} bytes), written out to {2} ({3} bytes)", path, new FileInfo(path).Length, copy, new FileInfo(copy).Length);

            var export = Path.Combine(Path.GetTempPath(), "Standard1-UV_VIS_1.txt");
            try
            {
                // As analyst, this export is expected to end in a MissingPrivilegeException, which
                // is printed.
                injection.Signals[0].ExportRawData(export);
            }
            catch (MissingPrivilegeException ex)
            {
                Console.WriteLine("Analyst's raw data export refused: " + ex.Message);
            }
            logon.DoSilentLogon("admin", "admin", logon.AvailableRoles.Single(r => r.Name == "Administrator"));
            // The same export runs again as admin, to the same path; ReadAllLines then counts the
            // lines of the file.
            injection.Signals[0].ExportRawData(export);
            Console.WriteLine("Exported {0}: {1} lines", export, File.ReadAllLines(export).Length);
            logon.DoLogoff("raw data section done");
        }
    }
}
