using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Instruments.Queue
{
  /// <summary>
  /// This class allows the caller to change state and check cancellation for running ready check.
  /// </summary>
  internal class ReadyCheckController : Dionex.Chromeleon.Instruments.Client.IReadyCheckController
  {
    /// <summary>
    /// Target of every call; both constructors guarantee it is never null, so members never
    /// null-check it.
    /// </summary>
    private readonly IReadyCheckController m_SdkReadyCheckController;

    /// <summary>
    /// With no SDK-side controller a DefaultController is used, so Canceled and the setters still
    /// have a target.
    /// </summary>
    public ReadyCheckController()
    {
      m_SdkReadyCheckController = new DefaultController();
    }

    public ReadyCheckController(IReadyCheckController controller)
    {
      // A null controller falls back to DefaultController instead of failing later on the first
      // call.
      m_SdkReadyCheckController = controller ?? new DefaultController();
    }

    /// <summary>
    /// Gets a value indicating where the cancellation of process was requested by UI etc.
    /// </summary>
    public bool Canceled => m_SdkReadyCheckController.Canceled;

    /// <summary>
    /// Sets state of process and user notification
    /// </summary>
    /// <param name="operation">new type of operation message</param>
    public void SetOperation(Dionex.Chromeleon.Instruments.Client.ReadyCheckOperation operation)
    {
      // The client enum is translated to its SDK counterpart before forwarding.
      m_SdkReadyCheckController.SetOperation(operation.GetSdkWrapper());
    }

    /// <summary>
    /// Sets state of system and user notification
    /// </summary>
    /// <param name="state">new value of monitor state</param>
    public void SetState(Dionex.Chromeleon.Instruments.Client.ReadyCheckState state)
    {
      // The client state is translated to its SDK counterpart before forwarding.
      m_SdkReadyCheckController.SetState(state.GetSdkWrapper());
    }
  }
}
