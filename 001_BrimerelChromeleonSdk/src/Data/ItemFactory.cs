/*
 * Turns host data items into SDK wrappers and builds new items by name. TryGetItem looks up a URL
 * through the host's data source manager and hands the host item to GetWrapper. It returns the
 * wrapper only if it has the requested type. GetWrapper reuses a wrapper cached under the item's
 * id and version, provided it still wraps that same host object. Otherwise it drops the entry and
 * picks a wrapper class by the host item's interface. The Create methods construct wrappers
 * directly without touching the cache.
 */
using System;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Evaluation;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Finds data items by URL and creates new ones; keeps the wrappers it made (one per lifetime scope)
	/// so that one host item has one wrapper.
	/// </summary>
	internal class ItemFactory : IItemFactory
	{
		/// <summary>
		/// Keyed by item id plus version transaction number, so two versions of one item get
		/// separate entries.
		/// </summary>
		private readonly ItemCache<ItemKey, IDataItem> m_ItemCache = new ItemCache<ItemKey, IDataItem>();

		/// <summary>
		/// Gets the wrappers by item ID and version
		/// </summary>
		internal ItemCache<ItemKey, IDataItem> ItemCache
		{
			get { return m_ItemCache; }
		}

		public bool TryGetItem<T>(Uri url, out T item) where T : IDataItem
		{
			// Checked before any host call.
			if (url == null) throw new ArgumentNullException("url");

			// item stays default on every false return.
			item = default(T);
			Dionex.Chromeleon.Data.IDataItem adaptee = null;
			// The host lookup runs inside PerformAction and hands its result out through the
			// captured local.
			Utilities.DataItemExtensions.PerformAction(() => adaptee = Dionex.Chromeleon.Data.DataSourceManager.Instance.GetItem(url));
			// No host item at that URL gives false.
			if (adaptee == null)
			{
				return false;
			}

			var wrapper = GetWrapper(adaptee);
			// A wrapper of another type also gives false: a URL that resolves to a folder, asked
			// for as ISequence, returns false with item left default.
			if (!(wrapper is T))
			{
				return false;
			}
			item = (T)wrapper;
			return true;
		}

		/// <summary>
		/// These methods build new wrappers from names and do not add them to the cache.
		/// </summary>
		public IFolder CreateFolder(string name)
		{
			return new Folder(name);
		}

		public ISequence CreateSequence(string name)
		{
			return new Sequence(name);
		}

		public IInjection CreateInjection(string name)
		{
			return new Injection(name);
		}

		public IInjection CreateInjection(string name, ISequence sequence)
		{
			if (sequence == null) throw new ArgumentNullException("sequence");
			return new Injection(name, sequence);
		}

		public IInstrumentMethod CreateInstrumentMethod(string name, IInstrument instrument, ScriptType scriptType)
		{
			return new InstrumentMethod(name, instrument, scriptType);
		}

		public IEvaluationContext CreateEvaluationContext()
		{
			return new EvaluationContext();
		}

		public IEvaluationContext CreateEvaluationContext(string channelName)
		{
			return new EvaluationContext(channelName);
		}

		public IEvaluationContext CreateEvaluationContext(string channelName, string peakName)
		{
			return new EvaluationContext(channelName, peakName);
		}

		public IEvaluationContext CreateEvaluationContext(string channelName, int peakIndex)
		{
			return new EvaluationContext(channelName, peakIndex);
		}

		/// <summary>
		/// The wrapper of a host item: the cached one, else a new one of the wrapper type for the item's type
		/// </summary>
		internal IDataItem GetWrapper(Dionex.Chromeleon.Data.IDataItem adaptee)
		{
			IDataItem wrapper;
			// A hit counts only if the cached wrapper holds this very host object; a different
			// host object with the same id and version is not reused.
			if (m_ItemCache.TryGetCachedItem(new ItemKey(adaptee.Id, adaptee.VersionTransactionNumber), out wrapper) &&
				ReferenceEquals(((IDataItemAdapter)wrapper).Adaptee, adaptee))
			{
				return wrapper;
			}
			// Clears a stale entry for this key. GetWrapper itself only reads and removes cache
			// entries and adds none.
			m_ItemCache.RemoveCachedItem(new ItemKey(adaptee.Id, adaptee.VersionTransactionNumber));

			// The first matching test picks the wrapper, so a host item implementing several of
			// these interfaces gets the earliest one here; reordering lines changes which wrapper
			// such an item gets.
			if (adaptee is Dionex.Chromeleon.Data.IDataSourceHost) return new DataVaultServer((Dionex.Chromeleon.Data.IDataSourceHost)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IDataSource) return new DataVault((Dionex.Chromeleon.Data.IDataSource)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IFolder) return new Folder((Dionex.Chromeleon.Data.IFolder)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.ISequence) return new Sequence((Dionex.Chromeleon.Data.ISequence)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IInjection) return new Injection((Dionex.Chromeleon.Data.IInjection)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IInstrumentMethod) return new InstrumentMethod((Dionex.Chromeleon.Data.IInstrumentMethod)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IProcessingMethod) return new ProcessingMethod((Dionex.Chromeleon.Data.IProcessingMethod)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IProcedure) return new Workflow((Dionex.Chromeleon.Data.IProcedure)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IInjectionQueryDataItem) return new InjectionQuery((Dionex.Chromeleon.Data.IInjectionQueryDataItem)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IDataPresentationLayout) return new DataPresentationLayout((Dionex.Chromeleon.Data.IDataPresentationLayout)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.ISignal) return new Signal((Dionex.Chromeleon.Data.ISignal)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IChromatogram) return new Chromatogram((Dionex.Chromeleon.Data.IChromatogram)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.ISpectralField) return new SpectralField((Dionex.Chromeleon.Data.ISpectralField)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IMSRawItem) return new MsRawItem((Dionex.Chromeleon.Data.IMSRawItem)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.ISpectraLibrary) return new SpectraLibrary((Dionex.Chromeleon.Data.ISpectraLibrary)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.ILibrarySpectrum) return new LibrarySpectrum((Dionex.Chromeleon.Data.ILibrarySpectrum)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IReferenceSpectrum) return new ReferenceSpectrum((Dionex.Chromeleon.Data.IReferenceSpectrum)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.IReportDefinition) return new ReportTemplate((Dionex.Chromeleon.Data.IReportDefinition)adaptee);
			if (adaptee is Dionex.Chromeleon.Data.ElectronicReport) return new ElectronicReport((Dionex.Chromeleon.Data.ElectronicReport)adaptee);
			// Any host item matching none of the tests above gets the generic wrapper.
			return new GenericDataItem(adaptee);
		}
	}
}
