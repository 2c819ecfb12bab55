using Dionex.Chromeleon.InstrumentMethodEditor;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
  /// <summary>
  /// Specifies views which can be shown in the editor control. Each group of views
  /// is typically represented by a toolbar button
  /// </summary>
  public enum EditorViewGroup
  {
    /// <summary>The overview plus additional views of the instrument method editor.</summary>
    OverviewViews,
    /// <summary>The script editor view of the instrument method editor.</summary>
    ScriptEditorViews,
    /// <summary>The device editor views of the instrument method editor.</summary>
    DeviceViews,
    /// <summary>The SmartX editor views of the instrument method editor.</summary>
    SmartXViews,
    /// <summary>Temporary method script editor view</summary>
    MethodTransferViews
  }
}
