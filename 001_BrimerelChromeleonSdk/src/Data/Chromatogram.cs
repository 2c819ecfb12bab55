using System;
using System.Linq.Expressions;
using Dionex.Chromeleon.Functionality.Exporting;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData.Collections;
using Brimerel.Chromeleon.Sdk.RawData;
using Brimerel.Chromeleon.Sdk.RawData.Collections;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data
{
    /// <summary>
    /// Adapts the underlying chromatogram to the public IChromatogram interface; the two cached
    /// adapters below are built on first use and dropped by ResetAdapters.
    /// </summary>
    internal class Chromatogram : DataItem<Dionex.Chromeleon.Data.IChromatogram>, Interfaces.Data.IChromatogram
    {
        private DataPointList m_DataPointsAdapter;
        private SignalMetadata m_MetaDataAdapter;

        public Chromatogram(Dionex.Chromeleon.Data.IChromatogram adaptee)
        {
            Initialize(adaptee);
        }

        /// <summary>
        /// Notifies clients that a property value has changed.
        /// </summary>
        /// <param name="info">The name of the property that changed.</param>
        protected override void NotifyPropertyChanged(string info)
        {
            // Injection is derived from the parent chain, so a parent change must also be reported
            // as an Injection change, matched case-insensitively.
            if (string.Equals(info, ParentPropertyName, StringComparison.OrdinalIgnoreCase))
            {
                // Raised before the base notice, so listeners see the Injection notice first.
                NotifyPropertyChanged(DataItemExtensions.GetPropertyName(() => Injection));
            }

            base.NotifyPropertyChanged(info);
        }

        /// <summary>
        /// Notifies clients that a property value is changing.
        /// </summary>
        /// <param name="info">The name of the property that is changing.</param>
        protected override void NotifyPropertyChanging(string info)
        {
            // Mirrors NotifyPropertyChanged so changing and changed notices for Injection always
            // come in pairs.
            if (string.Equals(info, ParentPropertyName, StringComparison.OrdinalIgnoreCase))
            {
                NotifyPropertyChanging(DataItemExtensions.GetPropertyName(() => Injection));
            }

            base.NotifyPropertyChanging(info);
        }


        /// <summary>
        /// Reset all adapters
        /// </summary>
        protected override void ResetAdapters()
        {
            base.ResetAdapters();
            // Cleared so the next access rebuilds the adapters against the current adaptee instead
            // of keeping stale ones.
            m_DataPointsAdapter = null;
            m_MetaDataAdapter = null;
        }
        #region IChromatogram Implementation
        /// <summary>
        /// Gets the injection to which this chromatogram belongs.
        /// </summary>
        public IInjection Injection
        {
            get
            {
                IInjection injection = null;
                // The chromatogram sits under a signal, which sits under the injection; if either
                // parent is of another type, null is returned.
                ISignal signal = Parent as ISignal;
                if (signal != null)
                {
                    injection = signal.Parent as IInjection;
                }
                return injection;
            }
        }

        /// <summary>
        /// Returns metadata of the current signal
        /// </summary>
        public ISignalMetadata Metadata
        {
            get
            {
                if (m_MetaDataAdapter == null)
                {
                    m_MetaDataAdapter = new SignalMetadata(Adaptee.Signal);
                }
                return m_MetaDataAdapter;
            }
        }

        /// <summary>
        /// Returns the datapoints of the current channel.
        /// </summary>
        public IDataPointList DataPoints
        {
            get
            {
                if (m_DataPointsAdapter == null)
                {
                    // Created once per adaptee; later reads reuse this list until ResetAdapters
                    // clears it.
                    m_DataPointsAdapter = new DataPointList(Adaptee.SignalReader);
                }
                return m_DataPointsAdapter;
            }
        }

        /// <summary>
        /// Exports raw data to the specified text file.
        /// </summary>
        /// <param name="fileName">Path and filename of the export file.</param>
        public void ExportRawData(string fileName)
        {
            // Exports by injection and channel name, so the file follows the name the adaptee
            // reports.
            RawDataTextExport.ExportChannelToFile(Adaptee.Injection, Adaptee.Name, ExportDataType.Data, fileName);
        }
        #endregion
    }
}
