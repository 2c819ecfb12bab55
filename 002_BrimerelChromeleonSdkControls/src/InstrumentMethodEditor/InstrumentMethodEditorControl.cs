/*
 * A WinForms user control that hosts the host application's instrument method editor and exposes
 * it through SDK types. Property and method calls are forwarded to the inner host control, with
 * toolbar flags, instrument methods and validation results converted along the way. The host's
 * modified and connection-finished events are re-raised with this control as sender. The view
 * groups shown are kept in a bindable list that the inner control consults through a filter
 * callback. This list must not change while an instrument method is loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dionex.Chromeleon.InstrumentMethodEditor;
using Dionex.Chromeleon.InstrumentMethodEditor.Editor;
using Dionex.Common.Controls;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
  public class InstrumentMethodEditorControl : UserControl
  {
    private IInstrumentMethod m_InstrumentMethod;

    /// <summary>
    /// Starts with the overview, device, SmartX and script editor groups; method transfer views
    /// stay hidden until a caller adds them through ViewGroups.
    /// </summary>
    private readonly BindingList<EditorViewGroup> m_EditorViewGroups;

    private System.ComponentModel.IContainer components;

    public InstrumentMethodEditorControl()
    {
      m_EditorViewGroups = new BindingList<EditorViewGroup>();
      m_EditorViewGroups.Add(EditorViewGroup.OverviewViews);
      m_EditorViewGroups.Add(EditorViewGroup.DeviceViews);
      m_EditorViewGroups.Add(EditorViewGroup.SmartXViews);
      m_EditorViewGroups.Add(EditorViewGroup.ScriptEditorViews);
      // Subscribed after the four defaults are added so the initial fill never reaches the
      // handler, which reads m_CmEditorControl before InitializeComponent has created it.
      m_EditorViewGroups.ListChanged += OnEditorViewGroupsListChanged;

      InitializeComponent();
      // When an SDK scope is current, this fetches common SDK services, including instrument
      // access, and rethrows a wrapped SdkException unwrapped.
      UserControlHelpers.InitializeSdkUserControl(true);

      m_CmEditorControl.IsModifiedChanged += OnCmEditorControlIsModifiedChanged;
      m_CmEditorControl.ConnectionFinished += OnCmEditorControlConnectionFinished;

      // Just forward the filter request to the CC control with conversion. A view filter is not 
      // directly part of the control.
      m_CmEditorControl.SetViewGroupFilter(ViewFilter);
    }

    [Editor(typeof(FlaggedEnumTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public EditorToolStripContent ToolStripContent
    {
      // Each read converts the inner control's flags member by member, so host toolbar bits with
      // no SDK counterpart are dropped.
      get { return EditorToolStripContentConversion.SdkToolStripContentFlags(m_CmEditorControl.ToolStripContent); }
      set { m_CmEditorControl.ToolStripContent = EditorToolStripContentConversion.CmToolStripContentFlags(value); }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ICollection<EditorViewGroup> ViewGroups
    {
      // Returns the live list, so callers add or remove groups directly, and ViewFilter sees the
      // change on its next call.
      get { return m_EditorViewGroups; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IInstrumentMethod InstrumentMethod
    {
      get { return m_InstrumentMethod; }
      set
      {
        // Setting the property loads the method with no interactive connection options.
        SetInstrumentMethod(value, null);
      }
    }

    [Obsolete("Use SetInstrumentMethod instead")]
    public void SetDataItem(IInstrumentMethod instrumentMethod, bool connectInstrumentInteractively)
    {
      // true selects the FullInteractive preset (offline work, instrument selection and retry
      // allowed); false passes no options at all.
      InteractiveInstrumentConnectionOptions connectionOptions = connectInstrumentInteractively
        ? InteractiveInstrumentConnectionOptions.FullInteractive
        : null;
      SetInstrumentMethod(instrumentMethod, connectionOptions);
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public void SetInstrumentMethod(IInstrumentMethod instrumentMethod, InteractiveInstrumentConnectionOptions interactiveConnectionOptions)
    {
      // Stored before forwarding because InstrumentMethodAdaptee reads this field to unwrap the
      // host object.
      m_InstrumentMethod = instrumentMethod;

      // A null options object is forwarded as null, not replaced by default options.
      var connectionOptionsAdaptee = interactiveConnectionOptions != null ? interactiveConnectionOptions.Adaptee : null;
      m_CmEditorControl.SetDataItem(InstrumentMethodAdaptee, connectionOptionsAdaptee);
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IInstrumentMethodValidationResult UpdateInstrumentMethod()
    {
      var cmValidationResult = m_CmEditorControl.UpdateInstrumentMethod();
      // A null host result is wrapped too and then reads as Success with an empty error message.
      return new InstrumentMethodValidationResult(cmValidationResult);
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsModified
    {
      get
      {
        return m_CmEditorControl.IsModified;
      }
      set
      {
        m_CmEditorControl.IsModified = value;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public event EventHandler IsModifiedChanged;
    private void RaiseModifiedChanged()
    {
      if (IsModifiedChanged != null)
      {
        IsModifiedChanged(this, EventArgs.Empty);
      }
    }

    public event EventHandler<ConnectionFinishedEventArgs> ConnectionFinished;

    private void OnEditorViewGroupsListChanged(object sender, ListChangedEventArgs e)
    {
      // Throws from inside ListChanged once the inner control holds a data item, so any add,
      // remove or reset on ViewGroups fails while a method is shown.
      if (m_CmEditorControl.DataItem != null)
      {
        throw new InvalidOperationException("ViewGroups must not be changed if an instrument method is being displayed.");
      }
    }

    private void OnCmEditorControlIsModifiedChanged(object sender, System.EventArgs e)
    {
      RaiseModifiedChanged();
    }

    private void OnCmEditorControlConnectionFinished(object sender, Dionex.Chromeleon.InstrumentMethodEditor.ConnectionFinishedEventArgs e)
    {
      if (ConnectionFinished != null)
      {
        // The host event data is translated on each raise; a finish reason the SDK enum lacks
        // makes the ConnectionFinishedEventArgs constructor throw here.
        ConnectionFinished(this, new ConnectionFinishedEventArgs(e));
      }
    }

    private Dionex.Chromeleon.Data.IInstrumentMethod InstrumentMethodAdaptee
    {
      get
      {
        if (m_InstrumentMethod == null)
        {
          return null;
        }
        // Every SDK instrument method passed in must implement IAdapterItem over the host type,
        // otherwise this cast throws InvalidCastException.
        return ((IAdapterItem<Dionex.Chromeleon.Data.IInstrumentMethod>)m_InstrumentMethod).Adaptee;
      }
    }

    private bool ViewFilter(EditorViewGroupId viewGroupId)
    {
      EditorViewGroup sdkViewGroup;
      // A group is shown only if the host id has an SDK counterpart and that group is in
      // m_EditorViewGroups; for example, MethodTransferViews stays hidden with the default list.
      return EditorViewGroupConversion.TryGetAdapterValue(viewGroupId, out sdkViewGroup) && m_EditorViewGroups.Contains(sdkViewGroup);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentMethodEditorControl));
      this.m_CmEditorControl = new Dionex.Chromeleon.InstrumentMethodEditor.Editor.InstrumentMethodEditorControl();
      this.SuspendLayout();
      // 
      // m_CmEditorControl
      // 
      resources.ApplyResources(this.m_CmEditorControl, "m_CmEditorControl");
      this.m_CmEditorControl.Name = "m_CmEditorControl";
      // 
      // InstrumentMethodEditorControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.ActiveCaption;
      this.Controls.Add(this.m_CmEditorControl);
      this.Name = "InstrumentMethodEditorControl";
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Created in InitializeComponent, so it is null until the constructor has called that method.
    /// </summary>
    private Dionex.Chromeleon.InstrumentMethodEditor.Editor.InstrumentMethodEditorControl m_CmEditorControl;
  }
}
