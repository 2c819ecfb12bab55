/*
 * Presents the host's page validation exception as an SDK validation result. A null exception
 * means success, an empty error message and a ShowErrorMessage that does nothing.
 */
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using System.Windows.Forms;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
  internal class InstrumentMethodValidationResult : IInstrumentMethodValidationResult
  {
    public InstrumentMethodValidationResult(PageValidationException adaptee)
    {
      Adaptee = adaptee;
    }

    private PageValidationException Adaptee { get; set; }

    public bool Success
    {
      get { return Adaptee == null; }
    }

    public string ErrorMessage
    {
      get
      {
        if (Adaptee == null)
        {
          return string.Empty;
        }
        return Adaptee.Message;
      }
    }

    public void ShowErrorMessage(IWin32Window parentWindow)
    {
      if (Adaptee != null)
      {
        Adaptee.ShowErrorMessage(parentWindow);
      }
    }
  }
}
