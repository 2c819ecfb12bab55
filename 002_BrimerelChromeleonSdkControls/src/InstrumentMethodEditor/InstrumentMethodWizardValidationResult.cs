using System.Windows.Forms;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
  /// <summary>
  /// Specifies whether the instrument method wizard should continue with the current page and
  /// finish the wizard, or whether an error occurred an the wizard should give the user an
  /// opportunity to correct the error.
  /// </summary>
  public interface IInstrumentMethodValidationResult
  {
    /// <summary>
    /// Gets whether the validation succeeded. If the property value is <b>true</b>, the wizard
    /// will continue with the current page and finish the wizard. If the property value
    /// is <b>false</b>, the wizard will stay on the current page and give the user an opportunity
    /// to correct the error.
    /// </summary>
    bool Success { get; }

    /// <summary>
    /// Gets an optional error message to be displayed to the user.
    /// <see cref="Success"/> is to check whether the validation has to be considered as 
    /// an error. <see cref="ErrorMessage"/> shouldn't be used for that purpose.
    /// </summary>
    string ErrorMessage { get; }
    /// <summary>
    /// Shows modal dialog with <see cref="ErrorMessage"/>. The wizard uses this method in case
    /// an error message is display in a pop-up rather than inline.
    /// </summary>
    /// <param name="parentWindow">Parent window of the dialog.</param>
    void ShowErrorMessage(IWin32Window parentWindow);
  }

  /// <summary>
  /// Specifies how a connection attempt of the wizard has ended.
  /// </summary>
  public enum ConnectionFinishReason
  {
    /// <summary>The connection attempt was cancelled.</summary>
    Cancelled = 0,
    /// <summary>The connection attempt failed.</summary>
    Failed = 1,
    /// <summary>The connection attempt succeeded.</summary>
    Success = 2,
  }
}
