namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;

  /// <summary>
  /// Cache key of a data item: its id together with the version (transaction number) it was read at.
  /// </summary>
  internal sealed class ItemKey : IEquatable<ItemKey>
  {
    #region Constructors

    public ItemKey(object id, object versionTransactionNumber)
    {
      Id = id;
      VersionTransactionNumber = versionTransactionNumber;
    }

    #endregion

    #region Properties

    public object Id { get; private set; }

    public object VersionTransactionNumber { get; private set; }

    #endregion

    #region Methods

    public bool Equals(ItemKey other)
    {
      return other != null && Equals(Id, other.Id) && Equals(VersionTransactionNumber, other.VersionTransactionNumber);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as ItemKey);
    }

    public override int GetHashCode()
    {
      return ((Id == null ? 0 : Id.GetHashCode()) * 397) ^ (VersionTransactionNumber == null ? 0 : VersionTransactionNumber.GetHashCode());
    }

    #endregion
  }
}
