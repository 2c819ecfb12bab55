namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;

  /// <summary>
  /// Specifies features of client-server communication.
  /// </summary>
  [Flags]
  public enum Feature
  {
    /// <summary>
    /// Specifies support for incomplete queue item notifications.
    /// </summary>
    IncompleteQueueItem = 0x00000001
  }
}
