/*
 * Exposes a Chromeleon procedure through the SDK workflow interface. Simple properties read the
 * adaptee and write back through SetPropertyValue. TryCreateSequence checks privileges, fills in
 * missing rack positions, converts the SDK creation context into a Chromeleon one, and turns the
 * procedure's result into SDK log items and an SDK sequence wrapper. GetAvailablePositions picks
 * an inject device from the instrument's offline symbol table and lets the procedure's tray layout
 * choose start positions. Delete, rename and modify privilege ids are added on top of the base
 * class's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dionex.Chromeleon.Common.Symbols.Helper;
using Dionex.Chromeleon.Symbols.Helper;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.VisualComponents.Procedures;
using Dionex.Common.LogicUtil.TrayLayout;
using Dionex.Chromeleon.Instruments.Client;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Instruments;
using Brimerel.Chromeleon.Sdk.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;
using IInstrument = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IInstrument;
using ISequence = Brimerel.Chromeleon.Sdk.Interfaces.Data.ISequence;
using ISequenceCreationResult = Brimerel.Chromeleon.Sdk.Interfaces.Data.ISequenceCreationResult;
using ProcedureState = Brimerel.Chromeleon.Sdk.Interfaces.Data.ProcedureState;
using RackPosition = Dionex.Common.LogicUtil.TrayLayout.RackPosition;
using Instrument = Brimerel.Chromeleon.Sdk.Instruments.Instrument;
using Progress = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Progress;

namespace Brimerel.Chromeleon.Sdk.Data
{
    internal class Workflow : ParentItem<IProcedure>, IWorkflow
    {
        /// <summary>
        /// Filled on first use by the InstrumentAccess property and kept for later calls.
        /// </summary>
        private IInstrumentAccessHelper m_InstrumentAccess;

        #region Constructors and Destructor

        public Workflow(IProcedure adaptee)
        {
            Initialize(adaptee);
        }

        #endregion

        #region IWorkflow Members

        /// <summary>
        /// Evaluated lazily, so each enumeration builds an instrument URI from server and
        /// instrument name and resolves the wrapper again through GetOrCreateInstrument.
        /// </summary>
        public IEnumerable<IInstrument> AssociatedInstruments
        {
            get
            {
                foreach (var instrument in Adaptee.SequenceDefinition.AssociatedInstruments)
                {
                    var instrumentUri = new InstrumentUri(instrument.InstrumentServerName, instrument.InstrumentName);
                    var item = InstrumentAccess.GetOrCreateInstrument(instrumentUri.ApplicationUri);

                    yield return item;
                }
            }
        }

        public string Description
        {
            get { return Adaptee.Description; }
            // Setters pass the new value, a selector for the property and a delegate that writes
            // the value through to the adaptee.
            set { SetPropertyValue(value, () => Description, newValue => Adaptee.Description = newValue); }
        }

        public bool ShowDescriptionAtLaunch
        {
            get { return Adaptee.ShowDescriptionAtLaunch; }
            set { SetPropertyValue(value, () => ShowDescriptionAtLaunch, newValue => Adaptee.ShowDescriptionAtLaunch = newValue); }
        }

        public ProcedureState State
        {
            get { return Adaptee.State.GetSdkWrapper(); }
            // The SDK state is converted back to the Chromeleon state with GetAdaptee before it is
            // stored.
            set { SetPropertyValue(value, () => State, newValue => Adaptee.State = newValue.GetAdaptee()); }
        }

        public string Type
        {
            get { return Adaptee.Type.Value; }
            set { SetPropertyValue(value, () => Type, newValue => Adaptee.Type.Value = newValue); }
        }

        public IList<string> Tags
        {
            get { return Adaptee.Tags; }
        }

        /// <summary>
        /// Runs two privilege checks before any work. Any failure after that is reported in the
        /// returned result rather than thrown, and the out sequence is then null.
        /// </summary>
        public ISequenceCreationResult TryCreateSequence(ISequenceCreationContext creationContext, out ISequence sequence)
        {
            ISequence sequenceToCreate = null;
            var sdkCreationResult = new SequenceCreationResult();

            CheckPrivilege("CreateSequenceViaEWorkflow");

            // The initial value acts as the fallback for any procedure state not covered by the
            // switch.
            var privilegeId = "RunEWorkflowInDevelopment";
            // Running the workflow needs a privilege that depends on its lifecycle state. For
            // example, an Active procedure needs "ExecuteEWorkflow", and a Retired one needs
            // "RunEWorkflowRetired".
            switch (Adaptee.State)
            {
                case Dionex.Chromeleon.Data.ProcedureState.InDevelopment:
                    privilegeId = "RunEWorkflowInDevelopment";
                    break;
                case Dionex.Chromeleon.Data.ProcedureState.ReadyForUse:
                    privilegeId = "RunEWorkflowReadyForUse";
                    break;
                case Dionex.Chromeleon.Data.ProcedureState.Active:
                    privilegeId = "ExecuteEWorkflow";
                    break;
                case Dionex.Chromeleon.Data.ProcedureState.Retired:
                    privilegeId = "RunEWorkflowRetired";
                    break;
            }
            CheckPrivilege(privilegeId);

            //check if any rack or position has been provided - if not all richt positions will be added
            if (creationContext.RackPositions == null)
            {
                // The caller's context is changed here. It gets an empty list first, so
                // RackPositions is never null later, even with no instrument or a failed sampler
                // lookup. TryCreateInternalContext iterates the list without a null check.
                creationContext.RackPositions = new List<IRackPosition>();

                if (creationContext.Instrument != null)
                {
                    // Without explicit positions, every sampler position of the chosen inject
                    // device is used.
                    var rackPositionResult = creationContext.Instrument.GetSamplerPositions(creationContext.InjectDeviceName);
                    if (rackPositionResult.Successful)
                    {
                        creationContext.RackPositions = rackPositionResult.Positions.ToList();
                    }
                }
            }

            ReportingExtensions.PerformSideBySideAction(
                () =>
                {
                    SequenceCreationContext internalContext;
                    // When conversion fails, the helper has already added an error log item, so
                    // only the success flag is set here.
                    if (!TryCreateInternalContext(sdkCreationResult, creationContext, out internalContext))
                    {
                        sdkCreationResult.Successful = false;
                        return;
                    }

                    Dionex.Chromeleon.Data.ISequence sequenceInternal = null;
                    // The Chromeleon procedure does the actual creation from the converted
                    // context.
                    var internalCreationResult = Adaptee.TryCreateSequence(internalContext, out sequenceInternal);
                    // Copies the success flag and every creation message into the SDK result,
                    // whether or not creation succeeded.
                    ApplyCreationResult(sdkCreationResult, internalCreationResult);

                    if (internalCreationResult.Successful)
                    {
                        // The `as` cast yields null if the wrapper returned is not an SDK
                        // sequence.
                        sequenceToCreate = sequenceInternal.GetSdkWrapper() as ISequence;
                    }
                });

            // The lambda only writes the captured variable, so the out parameter is assigned here
            // after the action returns.
            sequence = sequenceToCreate;

            return sdkCreationResult;
        }

        public IList<string> GetAvailablePositions(IInstrument instrument)
        {
            return GetAvailablePositions(instrument, null);
        }

        /// <summary>
        /// Returns an empty list whenever there is no symbol table, the instrument has no inject
        /// devices, or no device matches the name.
        /// </summary>
        public IList<string> GetAvailablePositions(IInstrument instrument, string injectDeviceName)
        {
            var sdkInstrument = instrument as Instrument;

            var symbolTable = sdkInstrument.ClientSymbols.CmSymbolTable;
            var result = new PositionResult();
            if (symbolTable != null)
            {
                Dionex.Chromeleon.Common.Symbols.Interfaces.IDevice selectedInjectDevice = null;

                // The offline symbol table is rebuilt from the instrument's XML symbol table on
                // each call.
                var offlineSymbol = symbolTable.XmlSymbolTable.CreateOfflineSymbolTable(true).RootSymbol;
                var allInjectDevices = offlineSymbol.GetInjectDevices().ToList();

                if (allInjectDevices.Any())
                {
                    // A null or empty name selects the first inject device. Otherwise the name is
                    // matched case-insensitively with the invariant culture, so "sampler" matches
                    // "Sampler".
                    if (String.IsNullOrEmpty(injectDeviceName))
                    {
                        selectedInjectDevice = allInjectDevices.FirstOrDefault();
                    }
                    else
                    {
                        selectedInjectDevice =
                            allInjectDevices.FirstOrDefault(
                                device => string.Equals(device.Name, injectDeviceName, StringComparison.InvariantCultureIgnoreCase));
                        // The failure details recorded here and below are not returned. The caller
                        // only sees an empty list.
                        if (selectedInjectDevice == null)
                        {
                            result.Successful = false;
                            result.ErrorMessage = Resources.NoInjectDeviceName;
                        }
                    }
                }
                else
                {
                    result.Successful = false;
                    result.ErrorMessage = Resources.NoInjectDeviceAvailable;
                }

                if (selectedInjectDevice != null)
                {
                    var availablePositions = selectedInjectDevice.GetSamplerPositions();
                    // The procedure's tray layout narrows the device's sampler positions down to
                    // those usable as a start position.
                    return Adaptee.SequenceDefinition.Layout.GetAvailableStartPositions(availablePositions);
                }
            }


            return new List<string>();
        }

        #endregion

        #region Helper

        private IInstrumentAccessHelper InstrumentAccess
        {
            get
            {
                // If the access object is not an IInstrumentAccessHelper, the field stays null and
                // the lookup is repeated on the next access.
                if (m_InstrumentAccess == null)
                {
                    m_InstrumentAccess = CmSdk.GetInstrumentAccess() as IInstrumentAccessHelper;
                }

                return m_InstrumentAccess;
            }
        }

        /// <summary>
        /// Builds the Chromeleon creation context from the SDK one. Missing, disconnected or
        /// deviceless instruments are reported as error log items with a false return. SDK objects
        /// of an unexpected implementation type throw SdkException.
        /// </summary>
        private static bool TryCreateInternalContext(
            SequenceCreationResult sdkCreationResult,
            ISequenceCreationContext context,
            out SequenceCreationContext internalContext)
        {
            internalContext = new SequenceCreationContext();

            if (context.Instrument == null)
            {
                sdkCreationResult.AddCreationInfo(new LogItem(LogLevel.Error, Resources.WorkflowSequenceCreationNoInstrument));
                return false;
            }

            // The instrument must have finished connecting, that is Connection equals
            // Progress.Completed. Otherwise it is treated like a missing instrument and gets the
            // same message.
            if (context.Instrument.Connection != Progress.Completed)
            {
                sdkCreationResult.AddCreationInfo(new LogItem(LogLevel.Error, Resources.WorkflowSequenceCreationNoInstrument));
                return false;
            }

            var instrument = context.Instrument as Instrument;
            if (instrument == null)
            {
                throw new SdkException(Resources.InternalError);
            }

            // Unlike GetAvailablePositions, this uses the instrument adaptee's own symbol table
            // rather than an offline copy.
            var allInjectDevices = instrument.Adaptee.SymbolTable.GetInjectDevices();
            Dionex.Chromeleon.Common.Symbols.Interfaces.IDevice selectedInjectDevice = null;
            if (string.IsNullOrEmpty(context.InjectDeviceName))
            {
                selectedInjectDevice = allInjectDevices.FirstOrDefault();
            }
            else
            {
                selectedInjectDevice = allInjectDevices.FirstOrDefault(dev => string.Equals(dev.Name, context.InjectDeviceName, StringComparison.InvariantCultureIgnoreCase));
            }

            // Covers both an instrument with no inject devices and a name that matches none of
            // them.
            if (selectedInjectDevice == null)
            {
                sdkCreationResult.AddCreationInfo(new LogItem(LogLevel.Error, Resources.WorkflowSequenceCreationNoInstrument));
                return false;
            }

            internalContext.InjectDevice = selectedInjectDevice;
            internalContext.Instrument = instrument.Adaptee;

            // Instrument method, processing method, report template and layout are each optional.
            // A null value leaves the internal field unset, but a non-null value must be the SDK's
            // own wrapper class.
            if (context.InstrumentMethod != null)
            {
                var instrumentMethod = context.InstrumentMethod as InstrumentMethod;
                if (instrumentMethod == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                internalContext.InstrumentMethod = instrumentMethod.Adaptee;
            }

            if (context.ProcessingMethod != null)
            {
                var processingMethod = context.ProcessingMethod as ProcessingMethod;
                if (processingMethod == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                internalContext.ProcessingMethod = processingMethod.Adaptee;
            }

            if (context.ReportTemplate != null)
            {
                var reportTemplate = context.ReportTemplate as ReportTemplate;
                if (reportTemplate == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                internalContext.ReportDefinition = reportTemplate.Adaptee;
            }

            if (context.DataPresentationLayout != null)
            {
                var layout = context.DataPresentationLayout as DataPresentationLayout;
                if (layout == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                internalContext.DataPresentationLayout = layout.Adaptee;
            }

            internalContext.NumberOfSamples = context.NumberOfSamples;
            internalContext.StartPosition = context.StartPosition;
            // Each SDK rack position is copied into a new Chromeleon RackPosition from its tray
            // name, tube name and prefix. This relies on TryCreateSequence having replaced a null
            // list.
            internalContext.RackPositions = new List<RackPosition>();
            foreach (var pos in context.RackPositions)
            {
                internalContext.RackPositions.Add(new RackPosition(pos.TrayName, pos.TubeName, pos.PositionPrefix));
            }

            // Null name and description become empty strings, and the location is passed on as its
            // string form.
            internalContext.SequenceName = context.SequenceName ?? String.Empty;
            internalContext.SequenceDescription = context.SequenceDescription ?? String.Empty;
            internalContext.SequenceLocation = context.SequenceLocation != null ? context.SequenceLocation.ToString() : String.Empty;

            return true;
        }

        /// <summary>
        /// The SDK result ends with the internal success flag plus one SDK log item per internal
        /// creation message, with each level mapped through GetSdkLogLevel.
        /// </summary>
        private static void ApplyCreationResult(SequenceCreationResult sdkCreationResult, Dionex.Chromeleon.VisualComponents.Procedures.ISequenceCreationResult internalCreationResult)
        {
            sdkCreationResult.Successful = internalCreationResult.Successful;
            foreach (var item in internalCreationResult.CreationInfo)
            {
                sdkCreationResult.AddCreationInfo(new LogItem(item.Level.GetSdkLogLevel(), item.CreationInfo));
            }
        }

        #endregion

        #region overrides

        protected override IEnumerable<string> OnGetPrivilegeIds(PrivilegedOperation operation)
        {
            // Starts from the base class's ids and adds at most one workflow-specific id.
            // Operations other than delete, rename and modify get only the base ids.
            var privilegeIds = new List<string>(base.OnGetPrivilegeIds(operation));
            switch (operation)
            {
                case PrivilegedOperation.Delete:
                    privilegeIds.Add("DeleteEWorkflow");
                    break;
                case PrivilegedOperation.Rename:
                    privilegeIds.Add("RenameEWorkflow");
                    break;
                case PrivilegedOperation.Modify:
                    privilegeIds.Add("ModifyEWorkflow");
                    break;
            }
            return privilegeIds;
        }

        #endregion
    }
}
