using System;
using System.ComponentModel;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
  /// <summary>
  /// Specifies the state of the instrument method wizard.
  /// </summary>
  public enum WizardState
  {
    /// <summary>
    /// The wizard has not been started yet.
    /// </summary>
    NotStarted = 0,

    /// <summary>
    /// The wizard is running.
    /// </summary>
    Running = 1,

    /// <summary>
    /// The wizard has finished normally.
    /// </summary>
    Finished = 2,

    /// <summary>
    /// The wizard has been cancelled.
    /// </summary>
    Cancelled = 3,
  }   

  /// <summary>
  /// Specifies the various options that are available for finishing
  /// the instrument method wizard.
  /// </summary>
  public enum InstrumentMethodWizardFinishOption
  {
    /// <summary>
    /// The wizard shows only a finish page and lets the control parent create and save the instrument method. 
    /// </summary>
    SimpleFinishPage = 0,

    /// <summary>
    /// The wizard creates the instrument method and lets the control parent decide where to save it.
    /// </summary>
    ExtendedFinishPage = 1,

    /// <summary>
    /// The wizard creates and saves the instrument method. The control parent only 
    /// provides a name for the method.
    /// </summary>
    ExtendedFinishPageWithName = 2,
  }

  /// <summary>
  /// Implements an instrument method wizard control.
  /// </summary>
  /// <remarks>
  /// The wizard control manages the whole process of connecting, optionally determining the
  /// device asset registers of the instrument, and then creating and optionally saving the instrument method.
  /// Control parents can also have the wizard create the method and let the parent decide what to do with it.
  /// </remarks>
  public class InstrumentMethodWizardControl : System.Windows.Forms.UserControl
  {
    private Brimerel.Chromeleon.Sdk.Interfaces.Data.IInstrumentMethod m_InstrumentMethod;
    private System.ComponentModel.IContainer components;
    private Dionex.Chromeleon.InstrumentMethodEditor.InstrumentMethodWizardControl m_WizardControl;
    private System.Windows.Forms.Label m_DummyLabel;

    /// <summary>
    /// Initializes a new instance of the <see cref="InstrumentMethodWizardControl"/> class.
    /// </summary>
    public InstrumentMethodWizardControl()
    {
      // In design mode only a placeholder label is built and m_WizardControl stays null, so every
      // member that reads it would throw there; the event subscription and SDK setup run only at
      // runtime.
      if (IsInDesignMode)
      {
        InitializeComponent();
      }
      else
      {
        InitializeRealComponent();
        UserControlHelpers.InitializeSdkUserControl(false);
        m_WizardControl.WizardStateChanged += OnCmWizardStateChanged;
      }

      // Some resize changes might break button layout of the wizard (500 - 600 works fine).
      AutoScrollMinSize = new System.Drawing.Size(600, 550);
    }

    /// <summary>
    /// Starts the instrument method wizard based on a URL to an instrument, and optionally
    /// provides the wizard with various options that can be used to influence the
    /// result of the wizard.
    /// </summary>
    /// <param name="instrumentUri">The instrument URL or <b>null</b> if the wizard
    /// should start with the instrument selector page to prompt the user to select
    /// a specific instrument.</param>
    /// <param name="finishOptions">The finish options.</param>
    /// <remarks>
    /// <para>Starting the wizard with a specified instrument will cause a connection
    /// attempt to be done. If the connection fails, the user has the option to either
    /// retry the connection, or to continue without a connection, and manually enter
    /// the method parameters.</para>
    /// <para>If the instrument URL is <b>null</b>, the user will be prompted to
    /// select an instrument before the wizard continues.</para>
    /// </remarks>
    public void StartWizard(System.Uri instrumentUri, InstrumentMethodWizardFinishOption finishOptions)
    {
      var instrumentAccess = CmSdk.CurrentScope.GetService<IInstrumentAccess>();

      // A null URI assigns the finish options and then starts with the instrument selector path.
      if (instrumentUri == null)
      {
        m_WizardControl.Options.FinishOptions = FinishOptionToCm(finishOptions);
        m_WizardControl.StartSelectInstrument();
        return;
      }

      // The control is passed as the wizard's parent only once its window handle exists; before
      // that the wizard gets null.
      var cmParent = Created ? this : null;
      // Options are assigned before the start call so that this start already uses them.
      m_WizardControl.Options.FinishOptions = FinishOptionToCm(finishOptions);

      m_WizardControl.StartWithInstrument(cmParent, instrumentUri);
    }

    /// <summary>
    /// Gets the instrument method created by the wizard in case the wizard state indicates
    /// that an instrument method was created.
    /// </summary>
    /// <remarks>
    /// This property only returns a valid instrument method object after the 
    /// <see cref="WizardState"/> property indicates that the wizard has been
    /// finished (see also <see cref="Finished"/>).
    /// </remarks>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Brimerel.Chromeleon.Sdk.Interfaces.Data.IInstrumentMethod InstrumentMethod
    {
      get
      {
        if (WizardState == SdkControls.InstrumentMethodEditor.WizardState.Finished)
        {
          // The wrapper is built on the first read after the state reaches Finished, and the
          // same object is returned until the state changes again; it stays null while the inner
          // wizard has no data item.
          if (m_InstrumentMethod == null && m_WizardControl.DataItem != null)
          {
            m_InstrumentMethod = new Brimerel.Chromeleon.Sdk.Data.InstrumentMethod(m_WizardControl.DataItem);
          }

          return m_InstrumentMethod;
        }

        // Every state other than Finished yields null, including Cancelled.
        return null;
      }
    }

    /// <summary>
    /// Gets or sets whether the editor control should show connection related error messages  
    /// and prompt the user for a retry.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    public bool AllowRetryConnection
    {
      get { return m_WizardControl.AllowRetryConnection; }
      set { m_WizardControl.AllowRetryConnection = value; }
    }

    /// <summary>
    /// Gets the current wizard state.
    /// </summary>
    /// <remarks>
    /// You can use the current wizard state to determine what to do with the resulting 
    /// instrument method after the wizard has been finished (i.e. the wizard state is
    /// changed to <see cref="WizardState.Finished"/>).
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    public WizardState WizardState
    {
      // Any inner state without a mapping makes this getter throw NotSupportedException.
      get { return WizardStateToSdk(m_WizardControl.WizardState); }
    }

    /// <summary>
    /// This event is raised when the current state of the wizard has changed.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public event EventHandler WizardStateChanged;

    /// <summary>
    /// Raised again with this control as sender, so subscribers never see the inner wizard control.
    /// </summary>
    private void OnCmWizardStateChanged(object sender, EventArgs e)
    {
      m_InstrumentMethod = null;
      RaiseWizardStateChanged();
    }

    private void InitializeRealComponent()
    {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentMethodWizardControl));
      m_WizardControl = new Dionex.Chromeleon.InstrumentMethodEditor.InstrumentMethodWizardControl();
      // Layout is suspended while properties are applied, and ResumeLayout(false) does not force
      // an immediate layout pass.
      SuspendLayout();

      resources.ApplyResources(m_WizardControl, "m_WizardControl");
      // Matches the AutoScrollMinSize set in the constructor: when the host is smaller than 600 x
      // 550, scrollbars appear instead of the wizard shrinking.
      m_WizardControl.MinimumSize = new System.Drawing.Size(600, 550);
      m_WizardControl.Name = "m_WizardControl";
      // Docking fills the whole user control, so the inner wizard grows with it above the minimum
      // size.
      m_WizardControl.Dock = System.Windows.Forms.DockStyle.Fill;

      resources.ApplyResources(this, "$this");
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      Controls.Add(m_WizardControl);
      Name = "InstrumentMethodWizardControl";

      ResumeLayout(false);
    }

    private bool IsInDesignMode
    {
      get
      {
        // While the constructor runs the control has no site yet, so GetService returns null; the
        // LicenseManager check is what detects the designer at that point.
        return GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null
               || LicenseManager.UsageMode == LicenseUsageMode.Designtime;
      }
    }

    private void RaiseWizardStateChanged()
    {
      if (WizardStateChanged != null)
      {
        WizardStateChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// A new value in the inner state enum must be added here, or reading WizardState throws for
    /// it.
    /// </summary>
    private WizardState WizardStateToSdk(Dionex.Chromeleon.InstrumentMethodEditor.WizardState cmState)
    {
      switch (cmState)
      {
        case Dionex.Chromeleon.InstrumentMethodEditor.WizardState.NotStarted:
          return SdkControls.InstrumentMethodEditor.WizardState.NotStarted;

        // The inner Working state is exposed as Running.
        case Dionex.Chromeleon.InstrumentMethodEditor.WizardState.Working:
          return SdkControls.InstrumentMethodEditor.WizardState.Running;

        case Dionex.Chromeleon.InstrumentMethodEditor.WizardState.Cancelled:
          return SdkControls.InstrumentMethodEditor.WizardState.Cancelled;

        // Completed is exposed as Finished, which is the only state in which InstrumentMethod
        // returns a method.
        case Dionex.Chromeleon.InstrumentMethodEditor.WizardState.Completed:
          return SdkControls.InstrumentMethodEditor.WizardState.Finished;
      }

      throw new NotSupportedException("Unsupported CM wizard state.");
    }

    /// <summary>
    /// Casting an undefined integer to the option enum reaches the throw below.
    /// </summary>
    private Dionex.Chromeleon.InstrumentMethodEditor.InstrumentMethodWizardFinishOptions FinishOptionToCm(InstrumentMethodWizardFinishOption sdkOption)
    {
      switch (sdkOption)
      {
        case InstrumentMethodWizardFinishOption.SimpleFinishPage:
          return Dionex.Chromeleon.InstrumentMethodEditor.InstrumentMethodWizardFinishOptions.RelaxedSimple;

        case InstrumentMethodWizardFinishOption.ExtendedFinishPage:
          return Dionex.Chromeleon.InstrumentMethodEditor.InstrumentMethodWizardFinishOptions.ExtendedFinish;

        case InstrumentMethodWizardFinishOption.ExtendedFinishPageWithName:
          return Dionex.Chromeleon.InstrumentMethodEditor.InstrumentMethodWizardFinishOptions.ExtendedFinishWithName;
      }

      throw new NotSupportedException("Unsupported wizard finish option.");
    }

    /// <summary>
    /// Cleans up any resources being used.
    /// </summary>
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
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentMethodWizardControl));
      m_DummyLabel = new System.Windows.Forms.Label();
      SuspendLayout();

      resources.ApplyResources(m_DummyLabel, "m_DummyLabel");
      m_DummyLabel.Name = "m_DummyLabel";
      m_DummyLabel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;

      resources.ApplyResources(this, "$this");
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      Controls.Add(m_DummyLabel);
      Name = "InstrumentMethodWizardControl";

      ResumeLayout(false);
    }
  }
}
