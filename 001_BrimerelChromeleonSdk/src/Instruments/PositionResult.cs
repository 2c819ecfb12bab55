using System.Linq;
using System.Collections.Generic;
using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.Sdk.Instruments
{
  /// <summary>
  /// The internally implemented <see cref="IPositionResult"/> adapter class.
  /// </summary>
  /// <seealso cref="Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IPositionResult"/>
  internal class PositionResult : IPositionResult
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PositionResult"/> class.
    /// </summary>
    public PositionResult()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PositionResult"/> class.
    /// </summary>
    /// <param name="successful">if set to <see langword="true" /> the process was successful.</param>
    /// <param name="errorMesage">The error mesage.</param>
    /// <param name="positions">The positions.</param>
    /// <exception cref="ArgumentException">Error message must not be empty or null.</exception>
    public PositionResult(bool successful, string errorMesage, IEnumerable<IRackPosition> positions)
    {
      Successful = successful;
      // An error message is required and stored only on failure; on success ErrorMessage stays
      // null.
      if (!Successful)
      {
        if (string.IsNullOrEmpty(errorMesage))
        {
          throw new ArgumentException("errorMessage");
        }

        ErrorMessage = errorMesage;
      }

      // A null positions argument becomes an empty sequence, so Positions is never null after this
      // constructor.
      Positions = positions ?? Enumerable.Empty<IRackPosition>();
    }

    #region Implementation of IPositionResult

    /// <summary>
    /// Gets a value indicating whether [successful].
    /// </summary>
    /// <value><see langword="true" /> if [successful]; otherwise, <see langword="false" />.</value>
    public bool Successful { get; internal set; }

    /// <summary>
    /// Gets the error message.
    /// </summary>
    /// <value>The error message.</value>
    public string ErrorMessage { get; internal set; }

    /// <summary>
    /// Gets the positions.
    /// </summary>
    /// <value>The positions.</value>
    public IEnumerable<IRackPosition> Positions { get; internal set; }

    #endregion
  }
}
