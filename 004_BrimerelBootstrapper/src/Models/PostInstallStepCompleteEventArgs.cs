#region Namespace using directives

using System;

#endregion

namespace Brimerel.Bootstrapper.Models
{
  /// <summary>
  ///   Represents the result on running an executable aka post install step.
  /// </summary>
  public class PostInstallStepCompleteEventArgs : EventArgs
  {
    #region Fields

    /// <summary>
    /// The state is fixed at construction and can't be changed by event handlers.
    /// </summary>
    private readonly PostInstallStepCompleteState m_State;

    #endregion

    #region Constructors

    /// <summary>
    ///   Constructor.
    /// </summary>
    /// <param name="state">The associated <see cref="PostInstallStepCompleteState" />.</param>
    public PostInstallStepCompleteEventArgs(PostInstallStepCompleteState state)
    {
      m_State = state;
    }

    #endregion

    #region Public Properties

    /// <summary>
    ///   Gets the <see cref="PostInstallStepCompleteState" />.
    /// </summary>
    public PostInstallStepCompleteState State { get { return m_State; } }

    #endregion
  }
}
