using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Bootstrapper.Interfaces;
using LogLevel = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel;

namespace Brimerel.Bootstrapper.Models
{
  /// <summary>
  /// Represents all the installable packages.
  /// </summary>
  internal sealed class Packages : IEnumerable<Package>
  {
    #region Fields

    private readonly Dictionary<string, Package> m_PackageMap = new Dictionary<string, Package>();

    #endregion

    #region Public Indexers

    /// <summary>
    ///   Gets the <see cref="Package" /> by Id.
    /// </summary>
    internal Package this[string packageId]
    {
      get
      {
        Package package;
        // Null, empty and unknown IDs don't throw: an error is logged and null returned, so
        // callers must check the result.
        if (!string.IsNullOrEmpty(packageId) && m_PackageMap.TryGetValue(packageId, out package))
        {
          return package;
        }

        ChromeleonBa.Logger.Log(LogLevel.Error,
                                string.Format("Attempt to access unknown package id '{0}'", packageId));
        return null;
      }
      set
      {
        // An empty ID is only logged and is still stored. A null ID throws from the dictionary
        // lookup below.
        if (string.IsNullOrEmpty(packageId))
        {
          ChromeleonBa.Logger.Log(LogLevel.Error, "Empty package ID in package map write access");
        }

        // Duplicates are logged and then replaced, so the last write wins.
        if (m_PackageMap.ContainsKey(packageId))
        {
          var message = string.Format("Overwriting existing package '{0}' in package map, possible duplicate ID", packageId);
          ChromeleonBa.Logger.Log(LogLevel.Error, message);
        }

        // This check comes after the logging, so a null value leaves any existing entry unchanged.
        if (value == null)
        {
          throw new ArgumentNullException("packageId");
        }

        m_PackageMap[packageId] = value;
      }
    }

    #endregion

    #region Internal Methods

    internal bool Contains(string packageId)
    {
      // Throws for a null ID, unlike the indexer getter.
      return m_PackageMap.ContainsKey(packageId);
    }

    #endregion

    #region Implementation of IEnumerable

    /// <summary>
    ///   Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>
    ///   A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
    /// </returns>
    /// <filterpriority>1</filterpriority>
    public IEnumerator<Package> GetEnumerator()
    {
      // Null entries are skipped. Order follows dictionary enumeration, which isn't guaranteed to
      // match insertion order.
      return m_PackageMap.Values.Where(value => value != null).GetEnumerator();
    }

    /// <summary>
    ///   Returns an enumerator that iterates through a collection.
    /// </summary>
    /// <returns>
    ///   An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
    /// </returns>
    /// <filterpriority>2</filterpriority>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion

    /// <summary>
    /// Resets the all packages to be used in a new phase.
    /// </summary>
    /// <param name="phase">The <see cref="BurnPhase"/> phase.</param>
    internal void Reset(BurnPhase phase)
    {
      // Iterates a snapshot, so the map can't change while packages are being reset.
      this.ToList().ForEach(value => value.Reset(phase));
    }
  }  
}
