using System;
using CmInteractiveOptions = Dionex.Chromeleon.InstrumentMethodEditor.Editor.InteractiveInstrumentConnectionOptions;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
  public class InteractiveInstrumentConnectionOptions : ICloneable
  {
    /// <summary>
    /// Returns a new instance on every call, so callers may change it without affecting other
    /// users.
    /// </summary>
    public static InteractiveInstrumentConnectionOptions FullInteractive
    {
      get
      {
        return new InteractiveInstrumentConnectionOptions
        {
          AllowWorkOffline = true,
          AllowUserInstrumentSelection = true,
          AllowRetry = true,
        };
      }
    }

    /// <summary>
    /// Creates an InteractiveInstrumentConnectionOptions instance with default values.
    /// </summary>
    public InteractiveInstrumentConnectionOptions()
    {
      // Default values come from the wrapped options type.
      Adaptee = new CmInteractiveOptions();
    }

    private InteractiveInstrumentConnectionOptions(CmInteractiveOptions adaptee)
    {
      Adaptee = adaptee;
    }

    /// <summary>
    /// Specifies Uri (<see cref="Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IChromatographyInstrument.Uri"/>) of a chromatography instrument to connect to.
    /// </summary>
    public Uri InstrumentToConnect
    {
      // Every property reads and writes the wrapped options directly; this class keeps no state of
      // its own.
      get { return Adaptee.InstrumentToConnect; }
      set { Adaptee.InstrumentToConnect = value; }
    }

    /// <summary>
    /// Indicates whether the user is allowed to select a chromatography instrument to connect to.
    /// </summary>
    public bool AllowUserInstrumentSelection
    {
      get { return Adaptee.AllowUserInstrumentSelection; }
      set { Adaptee.AllowUserInstrumentSelection = value; }
    }

    /// <summary>
    /// Indicates whether the user can start working in offline mode when the method is not connected yet.
    /// </summary>
    public bool AllowWorkOffline
    {
      get { return Adaptee.AllowWorkOffline; }
      set { Adaptee.AllowWorkOffline = value; }
    }

    /// <summary>
    /// Indicates whether the retry button is shown when the connection attempt fails.
    /// </summary>
    public bool AllowRetry
    {
      get { return Adaptee.AllowRetry; }
      set { Adaptee.AllowRetry = value; }
    }

    /// <summary>
    /// Convenience method for setting the instrument by server and instrument name.
    /// </summary>
    /// <param name="serverName">
    /// Chromeleon instrument server.
    /// </param>
    /// <param name="instrumentName">
    /// Chromeleon instrument name (see <seealso cref="Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IChromatographyInstrument.Name"/>).
    /// </param>
    public void SetInstrumentToConnect(string serverName, string instrumentName)
    {
      // Sets the target on the same wrapped options that InstrumentToConnect reads.
      Adaptee.SetInstrumentToConnect(serverName, instrumentName);
    }

    public object Clone()
    {
      // Clones the wrapped options, so the copy and the original can change independently.
      return new InteractiveInstrumentConnectionOptions(Adaptee.Clone() as CmInteractiveOptions);
    }

    internal CmInteractiveOptions Adaptee { get; private set; }
  }
}
