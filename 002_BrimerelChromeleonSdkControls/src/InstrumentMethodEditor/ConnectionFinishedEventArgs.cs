/*
 * Wraps the host editor's connection-finished event data for SDK callers. The constructor copies
 * the error message and maps the host's finish reason onto the SDK enum.
 */
using System;
using Cm = Dionex.Chromeleon.InstrumentMethodEditor;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
  public class ConnectionFinishedEventArgs : EventArgs
  {
    internal ConnectionFinishedEventArgs(Cm.ConnectionFinishedEventArgs adaptee)
    {
      Reason = FromCmHost(adaptee.Reason);
      ErrorMessage = adaptee.ErrorMessage;
    }

    public ConnectionFinishReason Reason { get; private set; }

    public string ErrorMessage { get; private set; }

    private static ConnectionFinishReason FromCmHost(Cm.ConnectionFinishReason cmReason)
    {
      switch (cmReason)
      {
        case Cm.ConnectionFinishReason.Cancelled:
          return (ConnectionFinishReason.Cancelled);
        case Cm.ConnectionFinishReason.Failed:
          return (ConnectionFinishReason.Failed);
        case Cm.ConnectionFinishReason.Success:
          return (ConnectionFinishReason.Success);
      }

      // Any host reason other than the three mapped ones makes construction of these event args
      // throw, rather than producing a default reason.
      throw new NotSupportedException("Unsupported Cm finish reason");
    }
  }
}
