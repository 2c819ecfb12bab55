/*
 * Wraps one Chromeleon data injection (the adaptee) and exposes its fields as SDK value objects.
 * Each field adapter is created on first access, cached, and hooked so that its changes are raised
 * as changes of the matching property on this injection. ResetAdapters unhooks and drops every
 * cached adapter, so the next access rebuilds it from the current adaptee. Status drives both
 * privilege checks and side effects: finished or interrupted injections need extra privilege ids
 * to be deleted or modified, and a change to Cleared wipes raw data. Formula evaluation builds a
 * report context from the adaptee plus a channel, chromatogram, peak and component resolved from
 * an evaluation context, and injections with MS data take a separate route through the processing
 * method.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;
using Dionex.Chromeleon.Functionality.DataItemUtilities;

using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Evaluation;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Types;
using Brimerel.Chromeleon.Sdk.Types.Collections;
using Brimerel.Chromeleon.Sdk.Utilities;
using InjectionStatus = Brimerel.Chromeleon.Sdk.Interfaces.Data.InjectionStatus;
using InjectionType = Brimerel.Chromeleon.Sdk.Interfaces.Data.InjectionType;

namespace Brimerel.Chromeleon.Sdk.Data
{
    /// <summary>
    /// Represents one injection from a sequence.
    /// </summary>
    internal class Injection : ParentItem<Dionex.Chromeleon.Data.IInjection>, IInjection, ISupportCustomFields
    {
        #region Constructors

        /// <summary>
        /// Constructs representation of CM object. For use by this namespace only.
        /// </summary>
        /// <param name="adaptee">
        /// The CM injection which is wrapped
        /// by this SDK injection object.
        /// </param>
        public Injection(Dionex.Chromeleon.Data.IInjection adaptee)
        {
            // Every member below reads through Adaptee, so the wrapped CM injection is passed to
            // Initialize before anything else can be used.
            Initialize(adaptee);
        }

        /// <summary>
        /// Create the root injection object in the sequence. For use by
        /// sequences only.
        /// </summary>
        public Injection(string name)
        {
            // The new CM injection is created from the name alone, with no parent object, which
            // suits the root injection of a sequence.
            Dionex.Chromeleon.Data.Injection adaptee
                = new Dionex.Chromeleon.Data.Injection(name);

            Initialize(adaptee);
        }

        /// <summary>
        /// Constructor creating a new injection adaptee with a parent.
        /// </summary>
        /// <param name="name">The name of the injection.</param>
        /// <param name="sequence">The injection's parent sequence.</param>
        public Injection(string name, ISequence sequence)
        {
            // The CM injection is created under the sequence's own wrapped CM object, so the
            // parent link exists in the wrapped layer from the start.
            Dionex.Chromeleon.Data.Injection adaptee
                = new Dionex.Chromeleon.Data.Injection(name, sequence.GetAdaptee());

            Initialize(adaptee);
        }

        #endregion Constructors

        /// <see cref="BaseDataItem.OnGetPrivilegeIds(PrivilegedOperation)"/>
        protected override IEnumerable<string> OnGetPrivilegeIds(PrivilegedOperation operation)
        {
            // The base ids are copied into a new list so this override adds to them rather than
            // replacing them. Operations not handled by the switch return exactly the base ids.
            List<string> ids = new List<string>(base.OnGetPrivilegeIds(operation));

            // Example: Delete on an injection whose status is Finished returns the base ids plus
            // DeleteFinishedInjection. The same Delete on an injection in any other status returns
            // only the base ids.
            switch (operation)
            {
                case PrivilegedOperation.Copy:
                    ids.Add("CopyInjection");
                    break;
                case PrivilegedOperation.Delete:
                    // Reading Status throws InvalidOperationException when the CM status is null
                    // or not a defined CM value, so asking for Delete or Modify privileges can
                    // throw on such an injection.
                    if (
                        Status == InjectionStatus.Finished ||
                        Status == InjectionStatus.Interrupted)
                    {
                        ids.Add("DeleteFinishedInjection");
                    }
                    break;
                case PrivilegedOperation.Lock:
                    ids.Add("LockInjections");
                    break;
                // Lock and Unlock are guarded by the same privilege id, so whoever may lock
                // injections may also unlock them.
                case PrivilegedOperation.Unlock:
                    ids.Add("LockInjections");
                    break;
                // Modify needs the extra id only for finished or interrupted injections. Status
                // changes out of Finished get a separate check in NotifyPropertyChanging.
                case PrivilegedOperation.Modify:
                    if (
                        Status == InjectionStatus.Finished ||
                        Status == InjectionStatus.Interrupted)
                    {
                        ids.Add("ModifyFinishedInjection");
                    }
                    break;
            }

            return ids;
        }

        /// <summary>
        /// <see cref="WrapperBase{T}.NotifyPropertyChanging(string)"/>
        /// </summary>
        protected override void NotifyPropertyChanging(string info)
        {
            // Following the usual INotifyPropertyChanging pattern, Status here still holds the
            // value from before the write. As a result, moving an injection away from Finished
            // needs ModifyFinishedInjectionStatus, while moving it to Finished does not. The
            // property name is matched against the name taken from the () => Status expression.
            if (
                this.CheckPropertyName(
                    info,
                    () => Status) &&
                Status == InjectionStatus.Finished)
            {
                CheckPrivilege("ModifyFinishedInjectionStatus");
            }

            // The base notification runs only after the privilege check, so listeners are not told
            // about a change that the check rejects.
            base.NotifyPropertyChanging(info);
        }

        /// <summary>
        /// <see cref="WrapperBase{T}.NotifyPropertyChanged(string)"/>
        /// </summary>
        protected override void NotifyPropertyChanged(string info)
        {
            // This runs after the write, so Status is the new value. Setting an injection to
            // Cleared wipes its raw data before base listeners are notified, which means they
            // already see the emptied state.
            if (
                this.CheckPropertyName(
                    info,
                    () => Status) &&
                Status == InjectionStatus.Cleared)
            {
                RemoveRawData();
            }

            base.NotifyPropertyChanged(info);
        }

        /// <see cref="WrapperBase{T}.ResetAdapters"/>
        protected override void ResetAdapters()
        {
            // The base adapters are reset first, and then this class drops its own caches so each
            // getter rebuilds its adapter from the current adaptee.
            base.ResetAdapters();

            // The audit trail and lock log adapters were never hooked for notifications, so they
            // are simply dropped.
            m_AuditTrailAdapter = null;
            m_SingleInjectionLockLogAdapter = null;

            // Each hooked adapter is unhooked with the same property expression its getter used to
            // hook it. Without this, a discarded adapter could keep raising changes on this
            // injection. The null checks are needed because getters create adapters only on
            // demand.
            if (m_InjectVolumeAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_InjectVolumeAdapter,
                    () => InjectionVolume);
                m_InjectVolumeAdapter = null;
            }

            if (m_DilutionFactorAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_DilutionFactorAdapter,
                    () => DilutionFactor);
                m_DilutionFactorAdapter = null;
            }

            if (m_IstdAmountAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_IstdAmountAdapter,
                    () => IstdAmount);
                m_IstdAmountAdapter = null;
            }

            if (m_WeightAdapter != null)
            {
                this.UnHookChildPropertyNotification(m_WeightAdapter, () => Weight);
                m_WeightAdapter = null;
            }

            if (m_IdentificationAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_IdentificationAdapter,
                    () => Identification);
                m_IdentificationAdapter = null;
            }

            if (m_ReplicateIdAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_ReplicateIdAdapter,
                    () => ReplicateId);
                m_ReplicateIdAdapter = null;
            }

            if (m_SpikeGroupAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_SpikeGroupAdapter,
                    () => SpikeGroup);
                m_SpikeGroupAdapter = null;
            }

            if (m_CategoryAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_CategoryAdapter,
                    () => Category);
                m_CategoryAdapter = null;
            }

            if (m_CommentAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_CommentAdapter,
                    () => Comment);
                m_CommentAdapter = null;
            }

            if (m_ConcentrationLevelAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_ConcentrationLevelAdapter,
                    () => ConcentrationLevel);
                m_ConcentrationLevelAdapter = null;
            }

            if (m_PositionAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_PositionAdapter,
                    () => Position);
                m_PositionAdapter = null;
            }

            if (m_ProcessingMethodNameAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_ProcessingMethodNameAdapter,
                    () => ProcessingMethodName);
                m_ProcessingMethodNameAdapter = null;
            }

            if (m_InstrumentMethodNameAdapter != null)
            {
                this.UnHookChildPropertyNotification(
                    m_InstrumentMethodNameAdapter,
                    () => InstrumentMethodName);
                m_InstrumentMethodNameAdapter = null;
            }

            // Custom fields were hooked with list notification rather than property notification,
            // so they are unhooked the same way.
            if (m_CustomFieldCollectionAdapter != null)
            {
                this.UnHookChildListNotification(
                    m_CustomFieldCollectionAdapter,
                    () => CustomFields);
                m_CustomFieldCollectionAdapter = null;
            }

            // The read-only lists of signals, spectral fields and MS raw items carry no hooks, so
            // they are just dropped.
            m_SignalListAdapter = null;
            m_SpectralFieldListAdapter = null;
            m_MsRawItemListAdapter = null;
        }

        /// <summary>
        /// Clears the recorded data of the wrapped injection: inject time, audit trail, signals,
        /// spectral fields and Guid. Nothing happens when there is no adaptee.
        /// </summary>
        private void RemoveRawData()
        {
            if (Adaptee != null)
            {
                // After this, InjectTime returns null.
                Adaptee.InjectTime.Value = null;

                if (Adaptee.AuditTrail != null)
                {
                    // The audit trail is deleted only if one exists, so clearing an injection that
                    // never had a trail does not fail here.
                    Adaptee.AuditTrail.Delete();
                }

                Adaptee.Signals.Clear();
                Adaptee.SpectralFields.Clear();

                // Guid becomes an empty string rather than null.
                Adaptee.Guid.Value = string.Empty;
            }
        }

        /// <summary>
        /// Returns the channel names of the wrapped injection. The two flags narrow the context
        /// that ChannelHelpers uses for its lookup.
        /// </summary>
        public IEnumerable<string> GetAvailableChannelNames(
            bool evaluationChannelsOnly, bool onlyMs)
        {
            var acm = Adaptee;

            // A missing adaptee is reported as an SdkException with the internal error message
            // rather than a NullReferenceException.
            if (acm == null)
            {
                throw new SdkException(Resources.InternalError);
            }

            // The context starts from all implicit channels and each flag adds a bit. Example:
            // with both flags true, the context is AllImplicitChannelContext | Evaluation |
            // OnlyMs.
            ChannelContext context =
                ChannelContext.AllImplicitChannelContext;

            if (evaluationChannelsOnly)
            {
                context |= ChannelContext.Evaluation;
            }

            if (onlyMs)
            {
                context |= ChannelContext.OnlyMs;
            }

            return ChannelHelpers.GetAvailableChannelNames(acm, context);
        }

        #region IInjection Members

        /// <see cref="IInjection.CustomFields"/>
        public ICustomFieldCollection CustomFields
        {
            get
            {
                // The collection is built once over the CM custom field values, with this
                // injection as its owner. It is hooked so edits raise CustomFields changes here,
                // and it is kept until ResetAdapters clears it.
                if (m_CustomFieldCollectionAdapter == null)
                {
                    m_CustomFieldCollectionAdapter
                        = new CustomFieldCollection(this, Adaptee.CustomFieldValues);
                    this.HookChildListNotification(
                        m_CustomFieldCollectionAdapter,
                        () => CustomFields);
                }

                return m_CustomFieldCollectionAdapter;
            }
        }

        /// <see cref="IInjection.InjectionVolume"/>
        public INumericValue InjectionVolume
        {
            get
            {
                if (m_InjectVolumeAdapter == null)
                {
                    // The numeric adapter wraps the CM InjectVolume value directly, and hooking it
                    // makes changes to it appear as InjectionVolume changes on this injection. The
                    // three numeric getters below follow the same pattern.
                    m_InjectVolumeAdapter = new NumericValue(Adaptee.InjectVolume);
                    this.HookChildPropertyNotification(
                        m_InjectVolumeAdapter,
                        () => InjectionVolume);
                }

                return m_InjectVolumeAdapter;
            }
        }

        /// <see cref="IInjection.DilutionFactor"/>
        public INumericValue DilutionFactor
        {
            get
            {
                if (m_DilutionFactorAdapter == null)
                {
                    m_DilutionFactorAdapter = new NumericValue(Adaptee.DilutionFactor);
                    this.HookChildPropertyNotification(
                        m_DilutionFactorAdapter,
                        () => DilutionFactor);
                }

                return m_DilutionFactorAdapter;
            }
        }

        /// <see cref="IInjection.IstdAmount"/>
        public INumericValue IstdAmount
        {
            get
            {
                if (m_IstdAmountAdapter == null)
                {
                    m_IstdAmountAdapter = new NumericValue(Adaptee.IstdAmount);
                    this.HookChildPropertyNotification(
                        m_IstdAmountAdapter,
                        () => IstdAmount);
                }

                return m_IstdAmountAdapter;
            }
        }

        /// <see cref="IInjection.Weight"/>
        public INumericValue Weight
        {
            get
            {
                if (m_WeightAdapter == null)
                {
                    m_WeightAdapter = new NumericValue(Adaptee.Weight);
                    this.HookChildPropertyNotification(m_WeightAdapter, () => Weight);
                }

                return m_WeightAdapter;
            }
        }

        /// <see cref="IInjection.InjectionType"/>
        public InjectionType InjectionType
        {
            get
            {
                // The CM type is stored as a nullable number. A null value, or a number outside
                // the CM SampleType enum, throws InvalidOperationException instead of being mapped
                // to an arbitrary SDK value.
                if (Adaptee.Type.Value == null)
                {
                    throw new InvalidOperationException();
                }

                if (!Enum.IsDefined(
                    typeof(Dionex.Chromeleon.Data.SampleType),
                    (int)Adaptee.Type.Value.Value))
                {
                    throw new InvalidOperationException();
                }

                // The number is cast to the CM enum and then translated to the SDK InjectionType
                // by GetSdkWrapper.
                var sampleType
                    = (Dionex.Chromeleon.Data.SampleType)(int)Adaptee.Type.Value.Value;
                return sampleType.GetSdkWrapper();
            }

            set
            {
                // The write is handed to SetPropertyValue as a delegate together with the property
                // expression. The delegate converts the SDK enum back to the CM SampleType and
                // stores its integer value.
                this.SetPropertyValue(
                    value,
                    () => InjectionType,
                    newValue =>
                    {
                        Dionex.Chromeleon.Data.SampleType sampleType = newValue.GetAdaptee();
                        Adaptee.Type.Value = (int)sampleType;
                    });
            }
        }

        /// <see cref="IInjection.Status"/>
        public InjectionStatus Status
        {
            get
            {
                // The status getter applies the same rules as InjectionType: a null CM status or
                // an undefined number throws InvalidOperationException. The privilege checks and
                // the Cleared handling above depend on this getter.
                if (Adaptee.Status.Value == null)
                {
                    throw new InvalidOperationException();
                }

                if (!Enum.IsDefined(
                    typeof(Dionex.Chromeleon.Data.InjectionStatus),
                    (int)Adaptee.Status.Value.Value))
                {
                    throw new InvalidOperationException();
                }

                var injectionStatus
                    = (Dionex.Chromeleon.Data.InjectionStatus)(int)Adaptee.Status.Value.Value;
                return injectionStatus.GetSdkWrapper();
            }

            set
            {
                // The () => Status expression passed here supplies the property name that
                // NotifyPropertyChanging and NotifyPropertyChanged compare against.
                this.SetPropertyValue(
                    value,
                    () => Status,
                    newValue =>
                    {
                        Dionex.Chromeleon.Data.InjectionStatus injectionStatus
                            = newValue.GetAdaptee();
                        Adaptee.Status.Value = (int)injectionStatus;
                    });
            }
        }

        /// <see cref="IInjection.InjectTime"/>
        public DateTimeOffset? InjectTime
        {
            get
            {
                // Returns null when the CM inject time has no value, for example after
                // RemoveRawData has cleared it.
                if (Adaptee.InjectTime.Value != null)
                {
                    var value = Adaptee.InjectTime.Value;
                    if (value != null)
                    {
                        return value.Value;
                    }
                }

                return null;
            }
        }

        /// <see cref="IInjection.Guid"/>
        public string Guid => Adaptee.Guid.Value;

        /// <see cref="IInjection.Identification"/>
        public IStringValue Identification
        {
            get
            {
                if (m_IdentificationAdapter == null)
                {
                    // The string adapters follow the same lazy pattern as the numeric ones: each
                    // wraps its CM field, is hooked to the matching property name, and lives until
                    // ResetAdapters.
                    m_IdentificationAdapter = new StringValue(Adaptee.Identification);
                    this.HookChildPropertyNotification(
                        m_IdentificationAdapter,
                        () => Identification);
                }

                return m_IdentificationAdapter;
            }
        }

        /// <see cref="IInjection.ReplicateId"/>
        public IStringValue ReplicateId
        {
            get
            {
                if (m_ReplicateIdAdapter == null)
                {
                    m_ReplicateIdAdapter = new StringValue(Adaptee.ReplicateId);
                    this.HookChildPropertyNotification(
                        m_ReplicateIdAdapter,
                        () => ReplicateId);
                }

                return m_ReplicateIdAdapter;
            }
        }

        /// <see cref="IInjection.SpikeGroup"/>
        public IStringValue SpikeGroup
        {
            get
            {
                if (m_SpikeGroupAdapter == null)
                {
                    m_SpikeGroupAdapter = new StringValue(Adaptee.SpikeGroup);
                    this.HookChildPropertyNotification(
                        m_SpikeGroupAdapter,
                        () => SpikeGroup);
                }

                return m_SpikeGroupAdapter;
            }
        }

        /// <see cref="IInjection.Category"/>
        public IStringValue Category
        {
            get
            {
                if (m_CategoryAdapter == null)
                {
                    m_CategoryAdapter = new StringValue(Adaptee.Category);
                    this.HookChildPropertyNotification(m_CategoryAdapter, () => Category);
                }

                return m_CategoryAdapter;
            }
        }

        /// <see cref="IInjection.Comment"/>
        public IStringValue Comment
        {
            get
            {
                if (m_CommentAdapter == null)
                {
                    m_CommentAdapter = new StringValue(Adaptee.Comment);
                    this.HookChildPropertyNotification(m_CommentAdapter, () => Comment);
                }

                return m_CommentAdapter;
            }
        }

        /// <see cref="IInjection.ConcentrationLevel"/>
        public IStringValue ConcentrationLevel
        {
            get
            {
                if (m_ConcentrationLevelAdapter == null)
                {
                    m_ConcentrationLevelAdapter = new StringValue(Adaptee.ConcentrationLevel);
                    this.HookChildPropertyNotification(
                        m_ConcentrationLevelAdapter,
                        () => ConcentrationLevel);
                }

                return m_ConcentrationLevelAdapter;
            }
        }

        /// <see cref="IInjection.Position"/>
        public IStringValue Position
        {
            get
            {
                if (m_PositionAdapter == null)
                {
                    m_PositionAdapter = new StringValue(Adaptee.Position);
                    this.HookChildPropertyNotification(m_PositionAdapter, () => Position);
                }

                return m_PositionAdapter;
            }
        }

        /// <see cref="IInjection.IsLocked"/>
        public bool IsLocked => Adaptee.SingleInjectionLocked;

        /// <see cref="IInjection.InstrumentMethod"/>
        public IInstrumentMethod InstrumentMethod
        {
            get
            {
                // A null result has three possible causes: the method name is empty, the parent is
                // not a CM sequence, or that sequence holds no instrument method under the name.
                // Example: if the name is "M1" but the sequence has no "M1", the result is null
                // rather than whatever the adaptee would return.
                if (string.IsNullOrEmpty(InstrumentMethodName.Value))
                {
                    return null;
                }

                var parentSequence = Adaptee.Parent as Dionex.Chromeleon.Data.ISequence;

                if (
                    parentSequence != null &&
                    parentSequence.InstrumentMethods.ContainsKey(InstrumentMethodName.Value))
                {
                    // The adaptee's method is wrapped only after the name has been found in the
                    // parent sequence.
                    return Adaptee.InstrumentMethod.GetSdkWrapper() as IInstrumentMethod;
                }

                return null;
            }
        }

        /// <see cref="IInjection.InstrumentMethodName"/>
        public IStringValue InstrumentMethodName
        {
            get
            {
                if (m_InstrumentMethodNameAdapter == null)
                {
                    m_InstrumentMethodNameAdapter = new StringValue(Adaptee.InstrumentMethodName);
                    this.HookChildPropertyNotification(
                        m_InstrumentMethodNameAdapter,
                        () => InstrumentMethodName);
                }

                return m_InstrumentMethodNameAdapter;
            }
        }

        /// <see cref="IInjection.ProcessingMethod"/>
        public IProcessingMethod ProcessingMethod
            => AdapteeProcessingMethod?.GetSdkWrapper() as IProcessingMethod;

        /// <summary>
        /// Uses the same rule as InstrumentMethod, applied to processing methods. ProcessingMethod,
        /// GetChannelInfo and GetComponent all resolve the CM processing method through this
        /// property, so each of them sees null under the same conditions.
        /// </summary>
        private Dionex.Chromeleon.Data.IProcessingMethod AdapteeProcessingMethod
        {
            get
            {
                if (string.IsNullOrEmpty(ProcessingMethodName.Value))
                {
                    return null;
                }

                var parentSequence = Adaptee.Parent as Dionex.Chromeleon.Data.ISequence;

                if (parentSequence != null &&
                    parentSequence.ProcessingMethods.ContainsKey(ProcessingMethodName.Value))
                {
                    return Adaptee.ProcessingMethod;
                }

                return null;
            }
        }

        /// <see cref="IInjection.ProcessingMethodName"/>
        public IStringValue ProcessingMethodName
        {
            get
            {
                if (m_ProcessingMethodNameAdapter == null)
                {
                    m_ProcessingMethodNameAdapter = new StringValue(Adaptee.ProcessingMethodName);
                    this.HookChildPropertyNotification(
                        m_ProcessingMethodNameAdapter,
                        () => ProcessingMethodName);
                }

                return m_ProcessingMethodNameAdapter;
            }
        }

        /// <see cref="IInjection.Signals"/>
        public Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections.IReadOnlyList<ISignal> Signals
        {
            get
            {
                if (m_SignalListAdapter == null)
                {
                    // The list wrapper is created once over the CM signal list. It is not hooked,
                    // so it raises no notifications on this injection.
                    m_SignalListAdapter
                        = new ReadOnlyItemList<Dionex.Chromeleon.Data.ISignalList, Dionex.Chromeleon.Data.ISignal, ISignal>(
                            Adaptee.Signals);
                }

                return m_SignalListAdapter;
            }
        }

        /// <see cref="IInjection.SpectralFields"/>
        public Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections.IReadOnlyList<ISpectralField> SpectralFields
        {
            get
            {
                if (m_SpectralFieldListAdapter == null)
                {
                    m_SpectralFieldListAdapter
                        = new ReadOnlyItemList<Dionex.Chromeleon.Data.ISpectralFieldList, Dionex.Chromeleon.Data.ISpectralField, ISpectralField>(
                            Adaptee.SpectralFields);
                }

                return m_SpectralFieldListAdapter;
            }
        }

        /// <see cref="IInjection.MsRawItems"/>
        public Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections.IReadOnlyList<IMsRawItem> MsRawItems
        {
            get
            {
                if (m_MsRawItemListAdapter == null)
                {
                    m_MsRawItemListAdapter
                        = new ReadOnlyItemList<Dionex.Chromeleon.Data.IMSRawItemList, Dionex.Chromeleon.Data.IMSRawItem, IMsRawItem>(
                            Adaptee.MSRawItems);
                }

                return m_MsRawItemListAdapter;
            }
        }

        /// <see cref="IInjection.LockLogEntry"/>
        public ITransactionLogEntry LockLogEntry
        {
            get
            {
                // Returns null while the adaptee has no lock log entry. Once an adapter has been
                // created, it is reused until ResetAdapters clears it.
                if (Adaptee.SingleInjectionLockLogEntry == null)
                {
                    return null;
                }

                if (m_SingleInjectionLockLogAdapter == null)
                {
                    m_SingleInjectionLockLogAdapter
                        = new TransactionLogEntry(Adaptee.SingleInjectionLockLogEntry);
                }

                return m_SingleInjectionLockLogAdapter;
            }
        }

        /// <see cref="IInjection.AuditTrail"/>
        public IAuditTrail AuditTrail
        {
            get
            {
                // Uses the same caching rule as LockLogEntry. The cached wrapper is reused until
                // ResetAdapters runs, even if the adaptee's audit trail is deleted by
                // RemoveRawData in the meantime.
                if (Adaptee.AuditTrail == null)
                {
                    return null;
                }

                if (m_AuditTrailAdapter == null)
                {
                    m_AuditTrailAdapter = Adaptee.AuditTrail.GetSdkWrapper() as IAuditTrail;
                }

                return m_AuditTrailAdapter;
            }
        }

        #endregion IInjection Members

        #region Members

        /// <see cref="IInjection.ApplySequenceDefaults(ISequence)"/>
        public void ApplySequenceDefaults(ISequence seq)
        {
            // The single-argument form passes false for adjustValue.
            ApplySequenceDefaults(seq, false);
        }

        /// <see cref="IInjection.ApplySequenceDefaults(ISequence, bool)"/>
        public void ApplySequenceDefaults(ISequence seq, bool adjustValue)
        {
            // The null check, the parent check and the defaulting all run inside the delegate
            // given to DataItemExtensions.PerformAction.
            DataItemExtensions.PerformAction(
                () =>
                {
                    if (seq == null)
                    {
                        throw new ArgumentNullException(nameof(seq));
                    }

                    // An injection may take defaults from its own parent or, if it has no parent
                    // yet, from any sequence. An injection that already belongs to a different
                    // sequence throws InvalidOperationException.
                    if (Parent != null && Parent != seq)
                    {
                        throw new InvalidOperationException();
                    }

                    // ApplySampleParentDefaults needs the CM sample parent behind the sequence and
                    // the concrete CM Injection class, not just the interface. If either cast
                    // fails, the result is an SdkException with the internal error message.
                    var sampleParent = seq.GetAdaptee() as Dionex.Chromeleon.Data.ISampleParent;
                    if (sampleParent == null)
                    {
                        throw new SdkException(Resources.InternalError);
                    }

                    var injectionAdaptee = Adaptee as Dionex.Chromeleon.Data.Injection;
                    if (injectionAdaptee == null)
                    {
                        throw new SdkException(Resources.InternalError);
                    }

                    injectionAdaptee.ApplySampleParentDefaults(sampleParent, adjustValue);
                });
        }

        #endregion Members

        /// <summary>
        /// Evaluates a formula for the given context with invariant parser localization.
        /// </summary>
        public IReportValue Evaluate(string formula, IEvaluationContext context)
        {
            // Uses invariant parser localization and delegates to the context-aware overload.
            return Evaluate(formula, context, ParserLocalization.Invariant);
        }

        /// <summary>
        /// Evaluates a formula for this injection with invariant parser localization.
        /// </summary>
        public IReportValue Evaluate(string formula)
        {
            return Evaluate(formula, ParserLocalization.Invariant);
        }

        /// <summary>
        /// Evaluates a formula for this injection.
        /// </summary>
        public IReportValue Evaluate(string formula, ParserLocalization parserLocalization)
        {
            // Formula parsing and computation run inside this activation scope. The scope is
            // disposed when the block ends, even if ComputeResult throws.
            using (new Dionex.Common.Controls.SpreadsheetControl.FormulaOneSideBySideActivationContextScope())
            {
                var xFormula
                    = new Dionex.Common.ReportFormula.ReportFormula(
                        parserLocalization.CreateLocalizationContext(),
                        formula);
                // Only the injection is supplied, so formulas that need a channel, chromatogram,
                // peak or component get nothing from this context.
                var reportObject
                    = new ReportDefinitionReportContext(Adaptee, null, null, null, null);
                var value = xFormula.ComputeResult(reportObject);
                // A result that is itself a report object is reduced to its default value, so
                // ReportValue receives a plain value.
                if (value.IsReportObject)
                {
                    value = value.ReportObjectValue.GetDefaultValue();
                }

                return new ReportValue(value);
            }
        }

        /// <summary>
        /// Resolves the CM channel and component for a channel name and peak name. Without MS data,
        /// the channel comes from the name and the component from the processing method. With MS
        /// data, the component comes from the peak name and the channel from its mass traces. The
        /// method returns null when no MS component is found.
        /// </summary>
        private Tuple<Dionex.Chromeleon.Data.IChannel, Dionex.Chromeleon.Data.IComponent> GetChannelInfo(string channelName, string peakName)
        {
            Dionex.Chromeleon.Data.IComponent cmComponent = null;

            if (!Adaptee.HasMsData())
            {
                // TryGetChannel can yield null. The tuple is still returned, and GetComponent
                // returns null for a null channel.
                var acmChannel = Adaptee.TryGetChannel(channelName);
                return new Tuple<Dionex.Chromeleon.Data.IChannel, Dionex.Chromeleon.Data.IComponent>(
                    acmChannel, GetComponent(acmChannel, peakName));
            }

            // This path is reached only when the injection has MS data. AdapteeProcessingMethod
            // returns null when the processing method name is empty or not in the parent sequence,
            // and then no MS component is looked up.
            cmComponent = AdapteeProcessingMethod?.TryGetMSPeakComponent(peakName);
            if (cmComponent != null)
            {
                // For MS data, the channel is the quantification channel of the component's mass
                // traces, not a channel looked up by name.
                var acmMsChromatogram = Dionex.Chromeleon.Data.ComponentTraces.CreateComponentMassTraces(cmComponent);
                return new
                    Tuple<Dionex.Chromeleon.Data.IChannel, Dionex.Chromeleon.Data.IComponent>(
                        acmMsChromatogram.QuantificationChannel, cmComponent);
            }

            // The caller treats a null tuple as an unknown channel and falls back to matching a
            // signal by name.
            return null;
        }

        /// <summary>
        /// Picks the processing method component for a peak name on a channel. The result is null
        /// for a null channel, an empty peak name or a missing processing method.
        /// </summary>
        private Dionex.Chromeleon.Data.IComponent GetComponent(Dionex.Chromeleon.Data.IChannel channel, string peakName)
        {
            if (channel == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(peakName))
            {
                return null;
            }

            var processingMethod = AdapteeProcessingMethod;
            if (processingMethod == null)
            {
                return null;
            }

            // Component names are matched ignoring case, and the matches are collected into a list
            // because the list is queried twice below.
            var peak = processingMethod.Components.Where(p => String.Equals(p.Name.Value, peakName, StringComparison.InvariantCultureIgnoreCase)).ToList();

            // A match assigned to the channel is preferred, and otherwise the first name match is
            // used. Example: if two components are named "PeakA" and only the second is assigned
            // to the channel, the second is returned; if neither is assigned, the first in method
            // order is returned.
            var assignedComponent = peak.GetComponentsOfChannel(channel).FirstOrDefault();
            return assignedComponent ?? peak.FirstOrDefault();
        }

        /// <summary>
        /// Evaluates a formula for the channel and peak given by the context.
        /// </summary>
        public IReportValue Evaluate(
            string formula,
            IEvaluationContext context,
            ParserLocalization parserLocalization
        )
        {
            using (
                new Dionex.Common.Controls.SpreadsheetControl.FormulaOneSideBySideActivationContextScope())
            {
                var xFormula
                    = new Dionex.Common.ReportFormula.ReportFormula(
                        parserLocalization.CreateLocalizationContext(),
                        formula);

                var acm = Adaptee;
                // For MS data the component can only be found by peak name, so a missing peak name
                // returns an error report value instead of throwing.
                if (Adaptee.HasMsData() && string.IsNullOrEmpty(context.PeakName))
                {
                    return new ReportValue(
                        ReportUtilities.Error(Resources.MSFormulaMissingPeakName));
                }

                var tuple = GetChannelInfo(context.ChannelName, context.PeakName);

                // The null-conditional access covers the null tuple that GetChannelInfo returns
                // when no MS component matches.
                var acmChannel = tuple?.Item1;
                var acmComponent = tuple?.Item2;

                Dionex.Chromeleon.Data.ISignal acmSignal = null;
                // With a resolved channel, the signal is looked up for that channel. Without one,
                // the signal is the first whose name equals ChannelName ignoring case. Example:
                // "uv_vis_1" matches a signal named "UV_VIS_1".
                if (acmChannel != null)
                {
                    acmSignal = Adaptee.TryGetSignal(acmChannel);
                }
                else
                {
                    acmSignal = Adaptee.Signals.FirstOrDefault(
                        sig => String.Equals(
                            sig.Name, context.ChannelName, StringComparison.InvariantCultureIgnoreCase));
                }

                // The chromatogram is null when no signal was found, and in that case no peak can
                // be selected below.
                var acmChromatogram = acmSignal?.Chromatogram;

                // get the actual peak
                Dionex.Chromeleon.Data.IPeak acmPeak = null;
                // A peak index takes precedence over a peak name. An index below zero or at or
                // beyond the peak count leaves the peak null without an error. Example: index 3
                // with 3 peaks gives null. The == true comparisons turn the nullable bool results
                // into plain conditions.
                if (context.PeakIndex != null)
                {
                    if (acmChromatogram != null &&
                        (context.PeakIndex >= 0) == true &&
                        (context.PeakIndex < acmChromatogram.Peaks.Count) == true)
                    {
                        acmPeak = acmChromatogram.Peaks[context.PeakIndex.Value];
                    }
                }
                else if (
                    !string.IsNullOrEmpty(context.PeakName) &&
                    acmChromatogram != null)
                {
                    // Peak names might differ in upper- and lower-case, so ignore case when looking for a peak.
                    acmPeak = acmChromatogram.Peaks.FirstOrDefault(
                        cp => String.Equals(cp.Name, context.PeakName, StringComparison.InvariantCultureIgnoreCase));
                }

                // Any of the channel, chromatogram, peak and component can be null here. The
                // formula receives whatever was resolved.
                var reportObject
                    = new ReportDefinitionReportContext(
                        acm, acmChannel, acmChromatogram, acmPeak, acmComponent);

                // As in the context-free overload, a report object result is reduced to its
                // default value before it is wrapped.
                var value = xFormula.ComputeResult(reportObject);
                if (value.IsReportObject)
                {
                    value = value.ReportObjectValue.GetDefaultValue();
                }

                return new ReportValue(value);
            }
        }

        /// <summary>
        /// <see cref="ISupportCustomFields.GetFieldDefinition(string)"/>
        /// </summary>
        IFieldDefinition ISupportCustomFields.GetFieldDefinition(string shortName)
        {
            // Custom field definitions are read from the SDK wrapper of the parent sequence's
            // injections collection. The result is null without a CM parent sequence, without a
            // wrapper, or when no definition has that short name.
            var acmSeq = Adaptee.Parent as Dionex.Chromeleon.Data.ISequence;
            if (acmSeq != null)
            {
                var sdkSeq = acmSeq.GetSdkWrapper() as ISequence;
                if (
                    sdkSeq != null &&
                    sdkSeq.Injections.CustomFieldDefinitions.Contains(shortName))
                {
                    return sdkSeq.Injections.CustomFieldDefinitions[shortName];
                }
            }

            return null;
        }

        /// <summary>
        /// Performs the same conversion as the InjectionType setter's delegate but writes straight
        /// to the adaptee, so calling it does not go through SetPropertyValue.
        /// </summary>
        private void SetInjectionType(InjectionType newValue)
        {
            Dionex.Chromeleon.Data.SampleType sampleType = newValue.GetAdaptee();
            Adaptee.Type.Value = (int)sampleType;
        }

        /// <summary>
        /// Performs the same conversion as the Status setter's delegate and writes straight to the
        /// adaptee. It bypasses SetPropertyValue, so it does not invoke the Status checks in the
        /// notification overrides itself.
        /// </summary>
        private void SetStatus(InjectionStatus newValue)
        {
            Dionex.Chromeleon.Data.InjectionStatus injectionStatus = newValue.GetAdaptee();
            Adaptee.Status.Value = (int)injectionStatus;
        }

        #region Fields

        /// <summary>
        /// These two caches are filled on first access and cleared by ResetAdapters, and they are
        /// never hooked for notifications.
        /// </summary>
        private IAuditTrail m_AuditTrailAdapter;
        private ITransactionLogEntry m_SingleInjectionLockLogAdapter;

        // Types

        private INumericValue m_InjectVolumeAdapter;
        /// <summary>
        /// Each numeric adapter is hooked when created and unhooked by ResetAdapters. A null field
        /// means the adapter has not been requested since the last reset.
        /// </summary>
        private INumericValue m_DilutionFactorAdapter;
        private INumericValue m_IstdAmountAdapter;
        private INumericValue m_WeightAdapter;

        /// <summary>
        /// The string adapters follow the same lifecycle: created by their getters, hooked to their
        /// property name, and unhooked and nulled by ResetAdapters.
        /// </summary>
        private IStringValue m_IdentificationAdapter;
        private IStringValue m_ReplicateIdAdapter;
        private IStringValue m_SpikeGroupAdapter;
        private IStringValue m_CategoryAdapter;
        private IStringValue m_CommentAdapter;
        private IStringValue m_ConcentrationLevelAdapter;
        private IStringValue m_PositionAdapter;
        private IStringValue m_ProcessingMethodNameAdapter;
        private IStringValue m_InstrumentMethodNameAdapter;

        /// <summary>
        /// Held as the concrete collection type and hooked with list notification rather than
        /// property notification.
        /// </summary>
        private CustomFieldCollection m_CustomFieldCollectionAdapter;

        /// <summary>
        /// The read-only list wrappers are created lazily and dropped by ResetAdapters without any
        /// unhooking.
        /// </summary>
        private Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections.IReadOnlyList<ISignal> m_SignalListAdapter;
        private Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections.IReadOnlyList<ISpectralField> m_SpectralFieldListAdapter;
        private Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections.IReadOnlyList<IMsRawItem> m_MsRawItemListAdapter;

        #endregion Fields
    }
}
