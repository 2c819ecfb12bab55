using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  /// The outcome of creating a sequence from a workflow and the messages collected on the way.
  /// </summary>
  internal class SequenceCreationResult : ISequenceCreationResult
  {
    private readonly List<ILogItem> m_CreationInfo = new List<ILogItem>();

    public bool Successful { get; set; }

    public IEnumerable<ILogItem> CreationInfo
    {
      get { return m_CreationInfo; }
    }

    public void AddCreationInfo(ILogItem item)
    {
      m_CreationInfo.Add(item);
    }
  }
}
