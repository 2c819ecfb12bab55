/*
 * Maps editor view groups between the SDK enum and the host's view-group id enum. The SDK-to-host
 * direction is an extension method that falls back to OverviewViews. The host-to-SDK direction
 * reports through its return value whether the id has an SDK counterpart.
 */
using Cm = Dionex.Chromeleon.InstrumentMethodEditor.Editor;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
  internal static class EditorViewGroupConversion
  {
    public static Cm.EditorViewGroupId AdapteeValue(this EditorViewGroup sdkViewGroup)
    {
      switch (sdkViewGroup)
      {
        case EditorViewGroup.DeviceViews: return Cm.EditorViewGroupId.DeviceViews;
        case EditorViewGroup.OverviewViews: return Cm.EditorViewGroupId.OverviewViews;
        case EditorViewGroup.ScriptEditorViews: return Cm.EditorViewGroupId.ScriptEditorViews;
        case EditorViewGroup.SmartXViews: return Cm.EditorViewGroupId.SmartXViews;
        case EditorViewGroup.MethodTransferViews: return Cm.EditorViewGroupId.MethodTransferViews;
        // Unknown SDK values fall back to the overview group instead of throwing.
        default: return Cm.EditorViewGroupId.OverviewViews;
      }
    }

    public static bool TryGetAdapterValue(Cm.EditorViewGroupId cmViewGroup, out EditorViewGroup sdkViewGroup)
    {
      // The out parameter must be assigned on every path, so OverviewViews is what callers receive
      // when false is returned.
      sdkViewGroup = EditorViewGroup.OverviewViews;

      switch (cmViewGroup)
      {
        case Cm.EditorViewGroupId.DeviceViews: sdkViewGroup = EditorViewGroup.DeviceViews; return true;
        case Cm.EditorViewGroupId.OverviewViews: sdkViewGroup = EditorViewGroup.OverviewViews; return true;
        case Cm.EditorViewGroupId.ScriptEditorViews: sdkViewGroup = EditorViewGroup.ScriptEditorViews; return true;
        case Cm.EditorViewGroupId.SmartXViews: sdkViewGroup = EditorViewGroup.SmartXViews; return true;
        case Cm.EditorViewGroupId.MethodTransferViews: sdkViewGroup = EditorViewGroup.MethodTransferViews; return true;
      }

      return false;
    }
  }
}
