/*
 * Adapts a Chromeleon signal to ISignal, exposing its owning injection, chromatogram, data points
 * and metadata through adapters created on first access. ResetAdapters clears those cached
 * adapters, so the next access wraps the adaptee afresh. Raw data export is handed to the
 * platform's text exporter. Notifications about the parent are repeated as notifications about
 * Injection, since Injection is derived from the parent.
 */
namespace Brimerel.Chromeleon.Sdk.Data
{
    using System;
    using System.Linq.Expressions;

    using Dionex.Chromeleon.Functionality.Exporting;

    using Brimerel.Chromeleon.Sdk.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;
    using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
    using Brimerel.Chromeleon.Sdk.Interfaces.RawData.Collections;
    using Brimerel.Chromeleon.Sdk.RawData;
    using Brimerel.Chromeleon.Sdk.Data.Collections;
    using Brimerel.Chromeleon.Sdk.RawData.Collections;
    using Brimerel.Chromeleon.Sdk.Utilities;

    internal class Signal : ParentItem<Dionex.Chromeleon.Data.ISignal>, ISignal
    {
        private DataPointList m_DataPointsAdapter;
        private SignalMetadata m_MetaDataAdapter;
        private Chromatogram m_ChromatogramAdapter;

        public Signal(Dionex.Chromeleon.Data.ISignal adaptee)
        {
            Initialize(adaptee);
        }

        /// <summary>
        /// The base reset runs first, then the three cached fields are set to null so the getters
        /// rebuild them on next use.
        /// </summary>
        protected override void ResetAdapters()
        {
            base.ResetAdapters();

            m_DataPointsAdapter = null;
            m_MetaDataAdapter = null;
            m_ChromatogramAdapter = null;
        }

        #region ISignal Members

        public IInjection Injection
        {
            // Returns null when the parent is missing or is not an injection.
            get { return Parent as IInjection; }
        }

        public IChromatogram Chromatogram
        {
            get
            {
                if (m_ChromatogramAdapter == null)
                {
                    m_ChromatogramAdapter = new Chromatogram(Adaptee.Chromatogram);
                }

                return m_ChromatogramAdapter;
            }
        }

        public IDataPointList DataPoints
        {
            get
            {
                if (m_DataPointsAdapter == null)
                {
                    // The list reads through the signal's reader and is kept until ResetAdapters
                    // clears it.
                    m_DataPointsAdapter = new DataPointList(Adaptee.SignalReader);
                }

                return m_DataPointsAdapter;
            }
        }

        public ISignalMetadata Metadata
        {
            get
            {
                if (m_MetaDataAdapter == null)
                {
                    m_MetaDataAdapter = new SignalMetadata(this.Adaptee);
                }
                return m_MetaDataAdapter;
            }
        }

        public void ExportRawData(string fileName)
        {
            // Exports the channel named by this signal's data-item name, taken from the injection
            // that owns its chromatogram, and writes absolute time points to fileName. The whole
            // call is run through PerformExportAction.
            RawDataExtensions.PerformExportAction(() => RawDataTextExport.ExportChannelToFile(
                this.Adaptee.Chromatogram.Injection,
                ((Dionex.Chromeleon.Data.IDataItem)this.Adaptee).Name,
                ExportDataType.AbsoluteTimePoint,
                fileName));
        }

        #endregion

        protected override void NotifyPropertyChanged(string info)
        {
            // The parent property name is matched ignoring case. On a match, a change for
            // Injection is raised first, then the base raises one for the original name.
            if (string.Equals(info, DataItem<Dionex.Chromeleon.Data.ISignal>.ParentPropertyName, StringComparison.OrdinalIgnoreCase))
            {
                NotifyPropertyChanged(DataItemExtensions.GetPropertyName(() => Injection));
            }

            base.NotifyPropertyChanged(info);
        }

        protected override void NotifyPropertyChanging(string info)
        {
            // Mirrors the changed notification, so listeners learn Injection is about to change
            // whenever the parent is.
            if (string.Equals(info, DataItem<Dionex.Chromeleon.Data.ISignal>.ParentPropertyName, StringComparison.OrdinalIgnoreCase))
            {
                NotifyPropertyChanging(DataItemExtensions.GetPropertyName(() => Injection));
            }

            base.NotifyPropertyChanging(info);
        }
    }
}
