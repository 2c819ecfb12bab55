/*
 * Wraps an IMSFileHeader so SDK callers can read MS file header values through IMsFileHeader. Most
 * scalar members forward straight to the adaptee on every read. The three list members are wrapped
 * in a ReadOnlyList on first access, and that wrapper is cached in a field. ToleranceUnit is
 * converted to the SDK's MsToleranceUnits type on each read.
 */
using System.Security.Permissions;
using Dionex.Chromeleon.Data.Interfaces;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data
{
    internal class MsFileHeader : AdapterItem<IMSFileHeader>, IMsFileHeader
    {
        public MsFileHeader(IMSFileHeader fileHeader)
            : base(fileHeader)
        {
        }

        public bool HasMsDetector => Adaptee.HasMSDetector;
        /// <summary>
        /// The wrapper over Adaptee.AutoFilters is built on the first read and reused afterwards,
        /// so repeated reads return the same instance.
        /// </summary>
        public IReadOnlyList<string> AutoFilters
        {
            get
            {
                if (m_AutoFiltersAdapter == null)
                {
                    m_AutoFiltersAdapter = new ReadOnlyList<string>(Adaptee.AutoFilters);
                }
                return m_AutoFiltersAdapter;
            }
        }
        
        /// <summary>
        /// Built lazily like AutoFilters, and cached in m_RetentionTimesAdapter.
        /// </summary>
        public IReadOnlyList<double> RetentionTimes
        {
            get
            {
                if (m_RetentionTimesAdapter == null)
                {
                    m_RetentionTimesAdapter = new ReadOnlyList<double>(Adaptee.RetentionTimes);
                }
                return m_RetentionTimesAdapter;
            }
        }
        
        public int FirstSpectrum => Adaptee.FirstSpectrum;
        public int LastSpectrum => Adaptee.LastSpectrum;
        public double StartTime => Adaptee.StartTime;
        public double EndTime => Adaptee.EndTime;
        public double LowMass => Adaptee.LowMass;
        public double HighMass => Adaptee.HighMass;
        public double MassResolution => Adaptee.MassResolution;
        public double ExpectedRuntime => Adaptee.ExpectedRuntime;
        public double MaxIntegratedIntensity => Adaptee.MaxIntegratedIntensity;
        public int MaxIntensity => Adaptee.MaxIntensity;
        /// <summary>
        /// Converted through GetSdkWrapper on each read, so no converted value is cached here.
        /// </summary>
        public MsToleranceUnits ToleranceUnit => Adaptee.ToleranceUnit.GetSdkWrapper();
        public string Name => Adaptee.Name;
        public string Model => Adaptee.Model;
        public string SerialNumber => Adaptee.SerialNumber;
        public string SoftwareVersion => Adaptee.SoftwareVersion;
        public string HardwareVersion => Adaptee.HardwareVersion;
        
        /// <summary>
        /// Built lazily like AutoFilters, and cached in m_ChannelLabelsAdapter.
        /// </summary>
        public IReadOnlyList<string> ChannelLabels
        {
            get
            {
                if (m_ChannelLabelsAdapter == null)
                {
                    m_ChannelLabelsAdapter = new ReadOnlyList<string>(Adaptee.ChannelLabels);
                }
                return m_ChannelLabelsAdapter;
            }
        }

        /// <summary>
        /// These cache fields stay null until their matching property is first read; after that
        /// they hold the wrapper for the life of this object.
        /// </summary>
        private ReadOnlyList<string> m_AutoFiltersAdapter;
        private ReadOnlyList<double> m_RetentionTimesAdapter;
        private ReadOnlyList<string> m_ChannelLabelsAdapter;
    }
}
