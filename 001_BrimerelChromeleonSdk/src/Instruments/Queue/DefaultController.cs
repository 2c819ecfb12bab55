using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;

namespace Brimerel.Chromeleon.Sdk.Instruments.Queue
{
  /// <summary>
  /// A controller that determines the flow of the ready check program in case no controller is available.
  /// </summary>
  /// <seealso cref="Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue.IReadyCheckController" />
  /// <seealso cref="Brimerel.Chromeleon.Sdk.Instruments.Queue.DefaultController"/>
  internal class DefaultController : IReadyCheckController
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DefaultController"/> class.
    /// </summary>
    public DefaultController()
    {
    }

    #region Implementation of IReadyCheckController

    /// <summary>
    /// Gets a value indicating whether [canceled].
    /// </summary>
    /// <value><see langword="true" /> if [canceled]; otherwise, <see langword="false" />.</value>
    public bool Canceled
    {
      // Always false: this controller never cancels, and the SetState and SetOperation calls below
      // have no effect.
      get { return false; }
    }

    /// <summary>
    /// Sets the state.
    /// </summary>
    /// <param name="state">The state.</param>
    public void SetState(ReadyCheckState state)
    {
    }

    /// <summary>
    /// Sets the operation.
    /// </summary>
    /// <param name="operation">The operation.</param>
    public void SetOperation(ReadyCheckOperation operation)
    {
    }

    #endregion
  }
}
