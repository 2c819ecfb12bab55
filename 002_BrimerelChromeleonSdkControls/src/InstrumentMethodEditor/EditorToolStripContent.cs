using System;
using System.Windows.Forms;
using log4net;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
  /// <summary>
  /// Specifies various parts of the instrument method editor toolstrip which can
  /// be shown or hidden.
  /// </summary>
  [Flags]
  public enum EditorToolStripContent
  {
    /// <summary>The toolstrip is empty.</summary>
    None = 0x00,
    /// <summary>The toolstrip shows the widgets for selection of an instrument.</summary>
    InstrumentSelector = 0x01,
    /// <summary>The toolstrip shows the button to perform a ready check.</summary>
    ReadyCheck = 0x02,
    /// <summary>The toolstrip shows the commands for the script editor.</summary>
    ScriptEditorCommands = 0x04,
    /// <summary>The toolstrip shows the commands for the editor view.</summary>
    ViewCommands = 0x08
  }
}
