// Stand-in for the host's raw data text export (Dionex.Chromeleon.Functionality.Exporting): writes the points
// of an injection's channel or the spectra of its spectral field to a text file, for a user who holds the
// export privilege.
namespace Dionex.Chromeleon.Functionality.Exporting
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Dionex.Chromeleon.Common.UserManagement.Core;
    using Dionex.Chromeleon.Common.UserManagement.Logon;
    using Dionex.Chromeleon.Data;

    /// <summary>How the points of a channel are written: the values with the start time and step, or each time with its value.</summary>
    public enum ExportDataType { Data, AbsoluteTimePoint }

    public class ExportMissingPrivilegeException : MissingPrivilegeException
    {
        public ExportMissingPrivilegeException(string message) : base(message) { }
    }

    public static class RawDataTextExport
    {
        public const string ExportPrivilege = "ExportRawData";

        public static void ExportChannelToFile(IInjection injection, string channelName, ExportDataType dataType, string fileName)
        {
            CheckPrivilege(injection);
            var signal = injection.Signals.FirstOrDefault(s => string.Equals(s.Name, channelName, StringComparison.OrdinalIgnoreCase));
            if (signal == null) throw new DataLayerException(string.Format("{0} has no channel {1}.", injection.Name, channelName));
            var metadata = signal.Metadata;
            var points = signal.SignalReader;
            using (var writer = new StreamWriter(fileName))
            {
                WriteHeader(writer, injection, channelName);
                writer.WriteLine("Detector:\t{0}", metadata.DetectorDevice);
                writer.WriteLine("Data points:\t{0}", metadata.DataPointCount);
                if (dataType == ExportDataType.Data)
                {
                    writer.WriteLine("Start time ({0}):\t{1}", metadata.TimeAxis.Unit, Text(points.Count == 0 ? 0 : points[0].X));
                    writer.WriteLine("Step ({0}):\t{1}", metadata.TimeAxis.Unit, Text(metadata.StepMin));
                    writer.WriteLine("Value ({0})", metadata.SignalAxis.Unit);
                    foreach (var point in points) writer.WriteLine(Text(point.Y));
                }
                else
                {
                    writer.WriteLine("Time ({0})\tValue ({1})", metadata.TimeAxis.Unit, metadata.SignalAxis.Unit);
                    foreach (var point in points) writer.WriteLine("{0}\t{1}", Text(point.X), Text(point.Y));
                }
            }
        }

        public static void ExportSpectralFieldToFile(IInjection injection, string spectralFieldName, string fileName)
        {
            CheckPrivilege(injection);
            var field = injection.SpectralFields.FirstOrDefault(s => string.Equals(s.Name, spectralFieldName, StringComparison.OrdinalIgnoreCase));
            if (field == null) throw new DataLayerException(string.Format("{0} has no spectral field {1}.", injection.Name, spectralFieldName));
            using (var writer = new StreamWriter(fileName))
            {
                WriteHeader(writer, injection, spectralFieldName);
                writer.WriteLine("Spectra:\t{0}", field.SpectralFieldReader.Count);
                foreach (var spectrum in field.SpectralFieldReader)
                {
                    writer.WriteLine("Retention time ({0}):\t{1}", field.Metadata.TimeAxis.Unit, Text(spectrum.RetentionTime));
                    writer.WriteLine("{0} ({1})\t{2} ({3})", spectrum.ScanAxis.Quantity, spectrum.ScanAxis.Unit, spectrum.SignalAxis.Quantity, spectrum.SignalAxis.Unit);
                    foreach (var point in spectrum) writer.WriteLine("{0}\t{1}", Text(point.X), Text(point.Y));
                }
            }
        }

        private static void CheckPrivilege(IInjection injection)
        {
            if (injection == null) throw new ArgumentNullException("injection");
            if (!AccessCheck.HasPrivilege(injection, ExportPrivilege))
            {
                throw new ExportMissingPrivilegeException(string.Format("The user {0} lacks the privilege {1}.", LogonData.LoggedOnUserName, ExportPrivilege));
            }
        }

        private static void WriteHeader(TextWriter writer, IInjection injection, string name)
        {
            writer.WriteLine("Injection:\t{0}", injection.Url);
            writer.WriteLine("Channel:\t{0}", name);
        }

        private static string Text(double value) { return value.ToString("R", CultureInfo.InvariantCulture); }
    }
}
