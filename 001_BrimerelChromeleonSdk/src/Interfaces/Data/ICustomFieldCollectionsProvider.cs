using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  /// Used by those RDO which just aggregate CustomField Collections, and do not themselves have custom fields.
  /// </summary>
  internal interface ICustomFieldCollectionsProvider
  {
    /// <summary>
    /// Returns zero or more custom field collection objects available on this data item.
    /// </summary>
    IEnumerable<ICustomFieldCollection> GetCustomFieldCollections();
  }
}
