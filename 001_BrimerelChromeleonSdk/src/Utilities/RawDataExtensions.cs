using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Dionex.Chromeleon.Common.UserManagement.Core;
using Dionex.Chromeleon.Functionality.Exporting;
using log4net;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
	/// <summary>
	/// Extension methods for raw data.
	/// </summary>
	internal static class RawDataExtensions
	{
	    static readonly ILog s_Logger = LogManager.GetLogger(typeof(RawDataExtensions));
        /// <summary>
        /// The weak table keys on the Chromeleon item, so each item keeps one wrapper, and that
        /// wrapper is freed when the item is collected.
        /// </summary>
        static readonly ConditionalWeakTable<Dionex.Chromeleon.RawData.IMetadataItem, IMetadataItem> s_MetadataCache = new ConditionalWeakTable<Dionex.Chromeleon.RawData.IMetadataItem, IMetadataItem>();

		/// <summary>
		/// Retrieves an SDK acceptable spectrum.
		/// </summary>
		/// <param name="cmSpectrum">The Chromeleon spectrum from which to generate a complementary Sdk spectrum.</param>
		/// <returns>An <see cref="ISpectrum"/> that is compatible with the Sdk.</returns>
		public static ISpectrum GetSdkWrapper(this Dionex.Chromeleon.RawData.ISpectrum cmSpectrum)
		{
			// No cache is used here, so each call returns a new wrapper.
			return new RawData.Spectrum(cmSpectrum);
		}

		/// <summary>
		/// Retrieves an SDK acceptable metadata item.
		/// </summary>
        /// <param name="cmMetadataItem">The Chromeleon metadata item from which to generate a complementary Sdk metadata item.</param>
        /// <returns>An <see cref="IMetadataItem"/> that is compatible with the Sdk.</returns>
        public static IMetadataItem GetSdkWrapper(this Dionex.Chromeleon.RawData.IMetadataItem cmMetadataItem)
        {
            IMetadataItem sdkItem;
            // A cache hit returns the same wrapper instance, so repeated calls on one item give
            // reference-equal results.
            if (s_MetadataCache.TryGetValue(cmMetadataItem, out sdkItem))
                return sdkItem;
            
            sdkItem = new RawData.MetadataItem(cmMetadataItem);
            // Add throws if the key is already present, so two threads wrapping the same new item
            // at once can fail here.
            s_MetadataCache.Add(cmMetadataItem, sdkItem);
            return sdkItem;
        }

		/// <summary>
		/// Retrieves the appropriate SDK detector type from the Chromeleon detector type.
		/// </summary>
		/// <param name="detectorType">The type of detector, from Chromeleon, from which to determine the conforming SDK value.</param>
		/// <returns>One of the <see cref="DetectorType"/> values.</returns>
		public static DetectorType GetSdkWrapper(this Dionex.Chromeleon.RawData.DetectorType detectorType)
		{
			switch (detectorType)
			{
				case Dionex.Chromeleon.RawData.DetectorType.Unknown:
					return DetectorType.UnknownEnumValue;
				case Dionex.Chromeleon.RawData.DetectorType.UV:
					return DetectorType.UV;
				case Dionex.Chromeleon.RawData.DetectorType.Fluorescence:
					return DetectorType.Fluorescence;
				case Dionex.Chromeleon.RawData.DetectorType.MS:
					return DetectorType.MS;
				case Dionex.Chromeleon.RawData.DetectorType.Amperometry:
					return DetectorType.Amperometry;
				// Any Chromeleon detector type not listed here throws rather than mapping to
				// UnknownEnumValue.
				default:
					throw new ArgumentOutOfRangeException("detectorType");
			}
		}

		/// <summary>
		/// Retrieves the SDK data point of a Chromeleon data point.
		/// </summary>
		public static IDataPoint GetSdkWrapper(this Dionex.Chromeleon.RawData.DataPoint cmDataPoint)
		{
			return new RawData.DataPoint(cmDataPoint);
		}

		/// <summary>
		/// Retrieves the SDK tolerance unit of a Chromeleon MS tolerance unit.
		/// </summary>
		public static Interfaces.Data.MsToleranceUnits GetSdkWrapper(this Dionex.Chromeleon.Data.Interfaces.MSToleranceUnit toleranceUnit)
		{
			switch (toleranceUnit)
			{
				case Dionex.Chromeleon.Data.Interfaces.MSToleranceUnit.Amu:
					return Interfaces.Data.MsToleranceUnits.AtomicMassUnits;
				case Dionex.Chromeleon.Data.Interfaces.MSToleranceUnit.Mmu:
					return Interfaces.Data.MsToleranceUnits.MilliMassUnits;
				case Dionex.Chromeleon.Data.Interfaces.MSToleranceUnit.Ppm:
					return Interfaces.Data.MsToleranceUnits.PartsPerMillion;
				default:
					throw new ArgumentOutOfRangeException("toleranceUnit");
			}
		}

		/// <summary>
		/// Whether any injection of the sequence holds raw data (signals, spectral fields or MS raw data).
		/// </summary>
		internal static bool HasRawData(this Interfaces.Data.ISequence sequence)
		{
			return sequence.GetAdaptee().Injections.Any(injection => injection.Signals.Any() || injection.SpectralFields.Any() || injection.MSRawItems.Any());
		}

        /// <summary>
		/// Handle the exceptions that can occur when communicating with the Export Manager.
		/// </summary>
        internal static void PerformExportAction(Action invoker)
        {
            try
            {
                invoker();
            }
            catch (ExportMissingPrivilegeException exportException)
            {
                // The original is logged and kept as the inner exception, while callers only see
                // the SDK's own exception types.
                s_Logger.Error( exportException.Message, exportException );
                throw new Interfaces.UserManagement.ExportMissingPrivilegeException( exportException.Message, exportException );
            }
            catch (MissingPrivilegeException exception)
            {
                s_Logger.Error( exception.Message, exception );
                throw new Interfaces.UserManagement.MissingPrivilegeException( exception.Message, exception );
            }
        }
    }
}
