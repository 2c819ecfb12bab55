/*
 * Converts toolbar-content flags between the SDK enum and the host editor's enum, in both
 * directions. Each public method passes the whole flags value to
 * FlaggedEnumConversionHelper.ConvertFlags. That helper calls the matching private per-member
 * mapper for every member whose bits are set and casts the OR-ed integer back to the target enum.
 */
using Cm = Dionex.Chromeleon.InstrumentMethodEditor.Editor;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
  internal static class EditorToolStripContentConversion
  {
    public static Cm.EditorToolStripContent CmToolStripContentFlags(EditorToolStripContent sdkFlags)
    {
      return (Cm.EditorToolStripContent)FlaggedEnumConversionHelper.ConvertFlags(sdkFlags, CmToolStripContent);
    }

    public static EditorToolStripContent SdkToolStripContentFlags(Cm.EditorToolStripContent cmFlags)
    {
      return (EditorToolStripContent)FlaggedEnumConversionHelper.ConvertFlags(cmFlags, SdkToolStripContent);
    }

    private static Cm.EditorToolStripContent CmToolStripContent(EditorToolStripContent sdkContent)
    {
      switch (sdkContent)
      {
        case EditorToolStripContent.InstrumentSelector: return Cm.EditorToolStripContent.InstrumentSelector;
        case EditorToolStripContent.ReadyCheck: return Cm.EditorToolStripContent.ReadyCheck;
        case EditorToolStripContent.ScriptEditorCommands: return Cm.EditorToolStripContent.ScriptEditorCommands;
        case EditorToolStripContent.ViewCommands: return Cm.EditorToolStripContent.ViewCommands;
        // Members without a named case, such as None, map to None and so add no bits to the result
        // assembled in ConvertFlags.
        default: return Cm.EditorToolStripContent.None;
      }
    }

    private static EditorToolStripContent SdkToolStripContent(Cm.EditorToolStripContent cmContent)
    {
      switch (cmContent)
      {
        case Cm.EditorToolStripContent.InstrumentSelector: return EditorToolStripContent.InstrumentSelector;
        case Cm.EditorToolStripContent.ReadyCheck: return EditorToolStripContent.ReadyCheck;
        case Cm.EditorToolStripContent.ScriptEditorCommands: return EditorToolStripContent.ScriptEditorCommands;
        case Cm.EditorToolStripContent.ViewCommands: return EditorToolStripContent.ViewCommands;
        // The same rule holds in the reverse direction: host members without a case here add
        // nothing, so their bits are dropped from the SDK value.
        default: return EditorToolStripContent.None;
      }
    }
  }
}
