using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

using IAdapterItem = Brimerel.Chromeleon.Sdk.Common.IAdapterItem<Dionex.Chromeleon.Data.IInstrumentMethod>;
using CmEditorViewGroup = Dionex.Chromeleon.InstrumentMethodEditor.Editor.EditorViewGroupId;

namespace Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor
{
    /// <summary>
    ///   Displays and allows to edit an <see cref='IInstrumentMethod'/>.
    /// </summary>
    public class InstrumentMethodEditorControl : UserControl
    {
        private IInstrumentMethod m_InstrumentMethod;
        private BindingList<EditorViewGroup> m_EditorViewGroups;

        /// <summary>
        ///   Creates a new instance of <see cref='InstrumentMethodEditorControl'/>.
        /// </summary>
        public InstrumentMethodEditorControl()
        {
            // The list starts with four groups. MethodTransferViews is left out, so ViewFilter
            // hides those views until a caller adds that group.
            m_EditorViewGroups = new BindingList<EditorViewGroup>();
            m_EditorViewGroups.Add(EditorViewGroup.OverviewViews);
            m_EditorViewGroups.Add(EditorViewGroup.DeviceViews);
            m_EditorViewGroups.Add(EditorViewGroup.SmartXViews);
            m_EditorViewGroups.Add(EditorViewGroup.ScriptEditorViews);
            // Subscribe only after the initial Adds. The handler reads m_CmEditorControl, which is
            // still null here and would throw NullReferenceException on each Add.
            m_EditorViewGroups.ListChanged += OnEditorViewGroupsListChanged;

            // Must run before the subscriptions and SetViewGroupFilter below, because
            // m_CmEditorControl is created here.
            InitializeComponent();
            UserControlHelpers.InitializeSdkUserControl(true);

            // Listen to CM control events
            m_CmEditorControl.IsModifiedChanged += OnCmEditorControlIsModifiedChanged;
            m_CmEditorControl.ConnectionFinished += OnCmEditorControlConnectionFinished;

            // This is for filtering the views that the user can see.
            m_CmEditorControl.SetViewGroupFilter(ViewFilter);
        }

        /// <summary>
        ///   Gets or sets the content of the editor's tool strip as flagged enumeration.
        /// </summary>
        [Editor(
            typeof(Dionex.Common.Controls.FlaggedEnumTypeEditor),
            typeof(System.Drawing.Design.UITypeEditor))]
        public EditorToolStripContent ToolStripContent
        {
            get
            {
                return EditorToolStripContentConversion.SdkToolStripContentFlags(m_CmEditorControl.ToolStripContent);
            }
            set
            {
                m_CmEditorControl.ToolStripContent = EditorToolStripContentConversion.CmToolStripContentFlags(value);
            }
        }

        /// <summary>
        ///   Gets a collection of <see cref='EditorViewGroup'/>s that identify the tab pages
        ///   that are displayed by the editor.
        /// </summary>
        /// <remarks>
        ///   <para>
        ///     Note that <see cref='EditorViewGroup.DeviceViews'/> does not contain any views
        ///     if the instrument method is not connected to a Chromeleon 7 server.
        ///   </para>
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICollection<EditorViewGroup> ViewGroups
        {
            get
            {
                return m_EditorViewGroups;
            }
        }

        /// <summary>
        ///   Gets the instrument method that is currently being displayed in the editor.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrumentMethod InstrumentMethod
        {
            get
            {
                return m_InstrumentMethod;
            }
            set
            {
                // The setter never connects interactively. It always passes null connection
                // options.
                SetInstrumentMethod(value, null);
            }
        }

        /// <summary>
        ///   Opens the editor for the given <see cref='IInstrumentMethod'/>.
        /// </summary>
        /// <param name='instrumentMethod'> The instrument method to edit. </param>
        /// <param name='connectInstrumentInteractively'>
        ///   If <see langword='true'/>, automatically establishes the connection to the
        ///   instrument by displaying the standard Chromeleon controller selection and
        ///   connection wizards.
        /// </param>
        [Obsolete("Use SetInstrumentMethod instead")]
        public void SetDataItem(IInstrumentMethod instrumentMethod, bool connectInstrumentInteractively)
        {
            // The old bool maps as follows: true gives FullInteractive (all options enabled) and
            // false gives null, which means no interactive connection.
            var connectionOptions = connectInstrumentInteractively ?
                InteractiveInstrumentConnectionOptions.FullInteractive : null;
            SetInstrumentMethod(instrumentMethod, connectionOptions);
        }

        /// <summary>
        ///   Opens the editor for the given <see cref='IInstrumentMethod'/>.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public void SetInstrumentMethod(
            IInstrumentMethod instrumentMethod,
            InteractiveInstrumentConnectionOptions interactiveConnectionOptions)
        {
            // Assign before calling SetDataItem, because InstrumentMethodAdaptee reads
            // m_InstrumentMethod.
            m_InstrumentMethod = instrumentMethod;
            // Null options pass through as a null adaptee.
            var cmConnectionOptions = (interactiveConnectionOptions != null) ?
                interactiveConnectionOptions.Adaptee : null;
            m_CmEditorControl.SetDataItem(InstrumentMethodAdaptee, cmConnectionOptions);
        }

        /// <summary>
        ///   Updates the currently displayed <see cref='IInstrumentMethod'/> using the current
        ///   editor's content.
        /// </summary>
        /// <remarks>
        ///   If the editor is in invalid state (e.g., a time value is out of bounds), the instrument
        ///   method will not be updated. In this case the result contains information about the invalid
        ///   value. Call <see cref='IInstrumentMethodValidationResult.ShowErrorMessage'/> to display
        ///   a message box with this information.
        /// </remarks>
        /// <returns> The result of the update operation. </returns>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IInstrumentMethodValidationResult UpdateInstrumentMethod()
        {
            // The inner call returns a PageValidationException or null, and null means success.
            // The exception is wrapped and returned, not thrown.
            var validationResult = m_CmEditorControl.UpdateInstrumentMethod();
            return new InstrumentMethodValidationResult(validationResult);
        }

        /// <summary>
        ///   Gets or sets a value indicating whether the instrument method in this editor
        ///   has been modified. This can be useful for implementing a "save as" type command.
        /// </summary>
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

        /// <summary>
        ///   Occurs after the <see cref='IsModified'/> property has changed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public event EventHandler IsModifiedChanged;

        private void RaiseModifiedChanged()
        {
            // Copy to a local so that a handler removed between the null check and the call cannot
            // cause a NullReferenceException.
            var handler = IsModifiedChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        ///   Occurs after an interactive connection finishes, which can happen either when
        ///   setting the data item (<see cref='SetInstrumentMethod'/>) or by the user clicking
        ///   the connect or ready-check button.
        /// </summary>
        /// <remarks>
        ///   <para>
        ///     When implementing this event handler, be aware that editing objects of
        ///     interest may not be available upon completion of the connection.
        ///     If attempting to use editing objects use <see cref="Application.Idle"/>.
        ///   </para>
        /// </remarks>
        public event EventHandler<ConnectionFinishedEventArgs> ConnectionFinished;

        #region Implementation

        private void OnEditorViewGroupsListChanged(
            object sender, ListChangedEventArgs e)
        {
            // Once a data item is shown, any change to ViewGroups throws. BindingList raises
            // ListChanged after the change is applied, so the list already holds the change when
            // this throws.
            if (m_CmEditorControl.DataItem != null)
                throw new InvalidOperationException("ViewGroups must not be changed if an instrument method is being displayed.");
        }

        private void OnCmEditorControlIsModifiedChanged(object sender, EventArgs e)
        {
            RaiseModifiedChanged();
        }

        private void OnCmEditorControlConnectionFinished(
            object sender,
            Dionex.Chromeleon.InstrumentMethodEditor.ConnectionFinishedEventArgs e)
        {
            // Same local-copy pattern as RaiseModifiedChanged. The CM arguments are translated
            // into SDK arguments for subscribers.
            var handler = ConnectionFinished;
            if (handler != null)
                handler(this, new ConnectionFinishedEventArgs(e));
        }

        private Dionex.Chromeleon.Data.IInstrumentMethod InstrumentMethodAdaptee
        {
            get
            {
                // A null method yields a null adaptee rather than an exception.
                if (m_InstrumentMethod == null)
                    return null;

                // A non-null method must implement IAdapterItem over the Mivotor type. If it does
                // not, the as-cast gives null and reading Adaptee throws NullReferenceException.
                return (m_InstrumentMethod as IAdapterItem).Adaptee;
            }
        }

        /// <summary>
        /// The CM editor calls this for each view group. A group is shown only if it has an SDK
        /// counterpart and that counterpart is in ViewGroups. For example, DeviceControlViews maps
        /// to DeviceViews and is shown by default, while MethodTransferViews stays hidden until it
        /// is added.
        /// </summary>
        private bool ViewFilter(CmEditorViewGroup viewGroupId)
        {
            EditorViewGroup sdkViewGroup;
            // A CM group with no SDK mapping makes TryGetAdapterValue return false, so that group
            // is always hidden.
            return EditorViewGroupConversion.TryGetAdapterValue(viewGroupId, out sdkViewGroup) && m_EditorViewGroups.Contains(sdkViewGroup);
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
        #endregion

        private Dionex.Chromeleon.InstrumentMethodEditor.Editor.InstrumentMethodEditorControl m_CmEditorControl;

        #endregion
    }

    /// <summary>
    ///   Provides the result of an interactive instrument connection.
    /// </summary>
    public class ConnectionFinishedEventArgs: EventArgs
    {
        /// <summary>
        /// Reason conversion throws for CM values it does not know. ErrorMessage is copied
        /// unchanged.
        /// </summary>
        internal ConnectionFinishedEventArgs(Dionex.Chromeleon.InstrumentMethodEditor.ConnectionFinishedEventArgs adaptee)
        {
            this.Reason = FromCmHost(adaptee.Reason);
            this.ErrorMessage = adaptee.ErrorMessage;
        }

        /// <summary>
        ///   Gets the reason of the connection, e.g., <see cref='ConnectionFinishReason.Success'/>.
        /// </summary>
        public ConnectionFinishReason Reason { get; private set; }

        /// <summary>
        ///   Gets the message displayed in case of a connection error.
        /// </summary>
        public string ErrorMessage { get; private set; }

        #region Implementation

        private static ConnectionFinishReason FromCmHost(
            Dionex.Chromeleon.InstrumentMethodEditor.ConnectionFinishReason cmReason)
        {
            switch (cmReason)
            {
            case Dionex.Chromeleon.InstrumentMethodEditor.ConnectionFinishReason.Cancelled:
                return InstrumentMethodEditor.ConnectionFinishReason.Cancelled;
            case Dionex.Chromeleon.InstrumentMethodEditor.ConnectionFinishReason.Failed:
                return InstrumentMethodEditor.ConnectionFinishReason.Failed;
            case Dionex.Chromeleon.InstrumentMethodEditor.ConnectionFinishReason.Success:
                return InstrumentMethodEditor.ConnectionFinishReason.Success;
            // Any CM reason other than these three throws NotSupportedException instead of being
            // guessed.
            default:
                throw new NotSupportedException("Unsupported Cm finish reason");
            }
        }

        #endregion
    }

    internal static class EditorViewGroupConversion
    {
        /// <summary>
        /// Unlike TryGetAdapterValue, an unmapped SDK value falls back to OverviewViews instead of
        /// failing. Note that DeviceViews corresponds to the CM name DeviceControlViews.
        /// </summary>
        public static CmEditorViewGroup AdapteeValue(this EditorViewGroup sdkViewGroup)
        {
            switch (sdkViewGroup)
            {
            case EditorViewGroup.DeviceViews:
                return CmEditorViewGroup.DeviceControlViews;
            case EditorViewGroup.OverviewViews:
                return CmEditorViewGroup.OverviewViews;
            case EditorViewGroup.ScriptEditorViews:
                return CmEditorViewGroup.ScriptEditorViews;
            case EditorViewGroup.SmartXViews:
                return CmEditorViewGroup.SmartXViews;
            case EditorViewGroup.MethodTransferViews:
                return CmEditorViewGroup.MethodTransferViews;
            }

            return CmEditorViewGroup.OverviewViews;
        }

        public static bool TryGetAdapterValue(
            CmEditorViewGroup cmViewGroup,
            out EditorViewGroup sdkViewGroup)
        {
            // The out parameter must be assigned on every path. OverviewViews is only a
            // placeholder when false is returned, so callers must check the result.
            sdkViewGroup = EditorViewGroup.OverviewViews;

            switch (cmViewGroup)
            {
            case CmEditorViewGroup.DeviceControlViews:
                sdkViewGroup = EditorViewGroup.DeviceViews;
                return true;
            case CmEditorViewGroup.OverviewViews:
                sdkViewGroup = EditorViewGroup.OverviewViews;
                return true;
            case CmEditorViewGroup.ScriptEditorViews:
                sdkViewGroup = EditorViewGroup.ScriptEditorViews;
                return true;
            case CmEditorViewGroup.SmartXViews:
                sdkViewGroup = EditorViewGroup.SmartXViews;
                return true;
            case CmEditorViewGroup.MethodTransferViews:
                sdkViewGroup = EditorViewGroup.MethodTransferViews;
                return true;
            }
            return false;
        }
    }
}
