using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  /// Operations passed to GetPrivilegeIds, which returns the privilege identifiers that must be
  /// held for each one on an instance.
  /// </summary>
  enum PrivilegedOperation
  {
    Create,
    Copy,
    Move,
    Delete,
    Rename,
    Lock,
    Unlock,
    Modify,
    Add
  }

  /// <summary>
  /// Interface defined to support privileged data items, where certain actions on data items are to be checked against privileges.
  /// </summary>
  internal interface ISupportCheckPrivileges
  {
    /// <summary>
    /// Called by the data item type for each privileged operation done on the instance.
    /// </summary>
    IEnumerable<string> GetPrivilegeIds(PrivilegedOperation operation);
  }
}
