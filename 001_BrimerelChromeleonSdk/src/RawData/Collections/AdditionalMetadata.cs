/*
 * Exposes the values of a read-only metadata dictionary as SDK metadata items, leaving the keys
 * out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.RawData.Collections
{
  /// <summary>
  /// Encapsulates an ICMMetaDataItemCollection with only those props that we allow access to
  /// </summary>
  internal class AdditionalMetadata : AdapterItem<Wintellect.PowerCollections.ReadOnlyDictionaryBase<string, Dionex.Chromeleon.RawData.IMetadataItem>>, IEnumerable<IMetadataItem>
	{
	  public AdditionalMetadata(Wintellect.PowerCollections.ReadOnlyDictionaryBase<string, Dionex.Chromeleon.RawData.IMetadataItem> adaptee)
		  : base(adaptee)
	  {
	  }

		/// <summary>
		/// Builds a lazy projection on each call, so each enumeration wraps the dictionary's
		/// current values afresh through GetSdkWrapper.
		/// </summary>
		public IEnumerator<IMetadataItem> GetEnumerator()
		{
		  return Adaptee.Values.Select(metadataItem => metadataItem.GetSdkWrapper()).GetEnumerator();

		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

	}
}
