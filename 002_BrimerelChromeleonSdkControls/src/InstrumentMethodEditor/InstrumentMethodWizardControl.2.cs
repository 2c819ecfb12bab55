using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

using CmWizardState = Dionex.Chromeleon.InstrumentMethodEditor.WizardState;
using CmWizardFinishOption = Dionex.Chromeleon.InstrumentMethodEditor.InstrumentMethodWizardFinishOptions;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
    /// <summary>
    ///   A wizard-type control that helps generating a new <see cref='IInstrumentMethod'/>
    ///   from a template, by selecting different options.
    /// </summary>
    public class InstrumentMethodWizardControl: UserControl
    {
        private IInstrumentMethod m_InstrumentMethod;

        /// <summary>
        ///   Creates a new instance of <see cref='InstrumentMethodWizardControl'/>.
        /// </summary>
        public InstrumentMethodWizardControl()
        {
            // At design time only the placeholder label is created and m_WizardControl stays null.
            // Members that use it (StartWizard, WizardState, InstrumentMethod,
            // AllowRetryConnection) therefore work only at run time.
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

            // Matches the CM wizard's MinimumSize of 600×550, so scroll bars appear when the host
            // is smaller than the wizard.
            AutoScrollMinSize = new System.Drawing.Size(600, 550);
        }

        /// <summary>
        ///   Starts the wizard by connecting to the given instrument.
        /// </summary>
        /// <param name='instrumentUri'>
        ///   The instrument consisting of instrument name and server to connect.
        ///   If <see langword='null'/> the wizard asks the user to select the controller
        ///   to connect.
        /// </param>
        /// <param name='finishOptions'>
        ///   The options a user can select on the last page of the wizard, which determines
        ///   whether an instrument method is created and what its name should be.
        /// </param>
        public void StartWizard(Uri instrumentUri, InstrumentMethodWizardFinishOption finishOptions)
        {
            CmSdk.CurrentScope.GetService<Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IInstrumentAccess>();
            m_InstrumentMethod = null;
            if (instrumentUri == null)
            {
                // Must be set before StartSelectInstrument so that the wizard starts with the
                // chosen finish page.
                m_WizardControl.Options.FinishOptions = FinishOptionToCm(finishOptions);
                m_WizardControl.StartSelectInstrument();
            }
            else
            {
                // This control is passed as owner only once its handle has been created. Before
                // that, null is passed.
                var owner = Created ? this : null;
                // Must be set before StartWithInstrument so that the wizard starts with the chosen
                // finish page.
                m_WizardControl.Options.FinishOptions = FinishOptionToCm(finishOptions);
                m_WizardControl.StartWithInstrument(owner, instrumentUri);
            }
        }

        /// <summary>
        ///   Gets the newly created instrument method.
        /// </summary>
        /// <remarks>
        ///   <para>
        /// If null is returned, the control is not in a finished state.
        /// </para>
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrumentMethod InstrumentMethod
        {
            get
            {
                // Returns null in every state except Finished, including Cancelled.
                if (WizardState != WizardState.Finished)
                    return null;

                // The wrapper is created once per wizard run and cached, so later reads return the same instance.
                if (m_InstrumentMethod == null && m_WizardControl.DataItem != null)
                    m_InstrumentMethod = new Brimerel.Chromeleon.Sdk.Data.InstrumentMethod(m_WizardControl.DataItem);

                return m_InstrumentMethod;
            }
        }

        /// <summary>
        ///   Gets or sets a value that determines whether retry is allowed in a case
        ///   of error/connection problem.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool AllowRetryConnection
        {
            get
            {
                return m_WizardControl.AllowRetryConnection;
            }
            set
            {
                m_WizardControl.AllowRetryConnection = value;
            }
        }

        /// <summary>
        /// Gets a value indicating the current wizard state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public WizardState WizardState
        {
            get
            {
                return WizardStateToSdk(m_WizardControl.WizardState);
            }
        }

        /// <summary>
        ///   Occurs when <see cref='WizardState'/> changes.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public event EventHandler WizardStateChanged;

        #region Implementation

        private void OnCmWizardStateChanged(object sender, EventArgs e)
        {
            RaiseWizardStateChanged();
        }

        private void InitializeRealComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentMethodWizardControl));
            m_WizardControl = new Dionex.Chromeleon.InstrumentMethodEditor.InstrumentMethodWizardControl();
            SuspendLayout();
            // 
            // m_WizardControl
            // 
            resources.ApplyResources(m_WizardControl, "m_WizardControl");
            // Keep in step with AutoScrollMinSize set in the constructor.
            m_WizardControl.MinimumSize = new System.Drawing.Size(600, 550);
            m_WizardControl.Name = "m_WizardControl";
            // 
            // InstrumentMethodWizardControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // Set after ApplyResources so that values from resources cannot override docking.
            m_WizardControl.Dock = DockStyle.Fill;
            Controls.Add(m_WizardControl);
            Name = "InstrumentMethodWizardControl";
            ResumeLayout(false);
        }

        /// <summary>
        /// LicenseManager covers the constructor, where the control is not yet sited and GetService
        /// returns null. The designer-host check covers later calls once the control is sited.
        /// </summary>
        private bool IsInDesignMode
        {
            get
            {
                return GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null ||
                    System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;
            }
        }

        private void RaiseWizardStateChanged()
        {
            // The local copy guards against a handler being removed between the null check and the
            // call.
            var handler = WizardStateChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);

        }

        private WizardState WizardStateToSdk(CmWizardState cmState)
        {
            switch (cmState)
            {
            case CmWizardState.NotStarted:
                return Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor.WizardState.NotStarted;
            case CmWizardState.Running:
                return Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor.WizardState.Running;
            case CmWizardState.Cancelled:
                return Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor.WizardState.Cancelled;
            case CmWizardState.Finished:
                return Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor.WizardState.Finished;
            }

            // An unknown CM state throws rather than mapping to a guessed SDK state.
            throw new NotSupportedException("Unsupported CM wizard state.");
        }

        private Dionex.Chromeleon.InstrumentMethodEditor.InstrumentMethodWizardFinishOptions
            FinishOptionToCm(InstrumentMethodWizardFinishOption sdkOption)
        {
            switch (sdkOption)
            {
            case InstrumentMethodWizardFinishOption.SimpleFinishPage:
                return CmWizardFinishOption.SimpleFinishPage;
            case InstrumentMethodWizardFinishOption.ExtendedFinishPage:
                // The extended page has no CM flag of its own. It is requested by passing None,
                // while ExtendedFinishPageWithName adds EnterDataItemName.
                return CmWizardFinishOption.None;
            case InstrumentMethodWizardFinishOption.ExtendedFinishPageWithName:
                return CmWizardFinishOption.EnterDataItemName;
            }

            throw new NotSupportedException("Unsupported wizard finish option.");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentMethodWizardControl));
            this.m_DummyLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_DummyLabel
            // 
            resources.ApplyResources(this.m_DummyLabel, "m_DummyLabel");
            this.m_DummyLabel.Name = "m_DummyLabel";
            this.m_DummyLabel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            // 
            // InstrumentMethodWizardControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_DummyLabel);
            this.Name = "InstrumentMethodWizardControl";
            this.ResumeLayout(false);
        }
        #endregion

        private Dionex.Chromeleon.InstrumentMethodEditor.InstrumentMethodWizardControl m_WizardControl;
        private System.Windows.Forms.Label m_DummyLabel;

        #endregion
    }
}
