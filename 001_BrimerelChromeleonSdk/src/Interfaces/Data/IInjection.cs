using System;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents a single injection of a sample that is associated with a specific chromatographic analysis.
    /// </summary>
    public interface IInjection : ISupportFormulaEvaluation, IParentItem
    {
        #region Injection Methods

        /// <summary>
        /// Gets the <see cref="InjectionType"/> the injection.
        /// </summary>
        InjectionType InjectionType { get; set; }

        /// <summary>
        /// Gets the inject time of the injection. May be null in case of exchanged data or simulated data.
        /// </summary>
        DateTimeOffset? InjectTime { get; }

        /// <summary>
        /// Gets the unique <see cref="Guid"/> of the injection.
        /// </summary>
        string Guid { get; }

        /// <summary>
        /// Gets the injection volume.
        /// </summary>
        INumericValue InjectionVolume { get; }

        /// <summary>
        /// Gets the weight.
        /// </summary>
        INumericValue Weight { get; }

        /// <summary>
        /// Gets the dilution factor.
        /// </summary>
        INumericValue DilutionFactor { get; }

        /// <summary>
        /// Gets the internal standard amount.
        /// </summary>
        INumericValue IstdAmount { get; }

        /// <summary>
        /// Gets the custom fields read-only collection.
        /// </summary>
        /// <remarks>
        /// NOTE: Custom fields are writable, but its collection is readonly.
        /// You cannot remove, add nor replace any item of this collection.
        /// Thus, you may change property 'Value' of individual fields only.
        /// Compatibility issue: The standard_additions custom field is part of the InjectionMetaData, but not part of the read-only collection.
        /// It has to be set using its specific property 
        /// </remarks>
        ICustomFieldCollection CustomFields { get; }

        /// <summary>
        /// Gets the spike group.
        /// </summary>
        IStringValue SpikeGroup { get; }

        /// <summary>
        /// Gets the identification.
        /// </summary>
        IStringValue Identification { get; }

        /// <summary>
        /// Gets the replicate id.
        /// </summary>
        IStringValue ReplicateId { get; }

        /// <summary>
        /// Gets the <see cref="InjectionStatus"/> of the injection.
        /// </summary>
        InjectionStatus Status { get; set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        IStringValue Position { get; }

        /// <summary>
        /// Gets the concentration level.
        /// </summary>
        IStringValue ConcentrationLevel { get; }

        /// <summary>
        /// Gets the comment.
        /// </summary>
        IStringValue Comment { get; }

        /// <summary>
        /// Gets the category.
        /// </summary>
        IStringValue Category { get; }

        /// <summary>
        /// Gets the processing method name.
        /// </summary>
        IStringValue ProcessingMethodName { get; }

        /// <summary>
        /// Gets the instrument method name.
        /// </summary>
        IStringValue InstrumentMethodName { get; }

        /// <summary>
        /// Gets the processing method of this injection. 
        /// </summary>
        IProcessingMethod ProcessingMethod { get; }

        /// <summary>
        /// Gets the instrument method of this injection.
        /// </summary>
        IInstrumentMethod InstrumentMethod { get; }

        /// <summary>
        /// Gets the list of <see cref="ISignal">signals</see>.
        /// </summary>
        Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections.IReadOnlyList<ISignal> Signals { get; }

        /// <summary>
        /// Gets the list of <see cref="ISpectralField"/>s.
        /// </summary>
        Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections.IReadOnlyList<ISpectralField> SpectralFields { get; }

        /// <summary>
        /// Gets the list of <see cref="IMsRawItem"/>s.
        /// </summary>
        Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections.IReadOnlyList<IMsRawItem> MsRawItems { get; }

        /// <summary>
        /// Gets a value indicating whether the <see cref="IInjection"/> is locked or not.
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// Gets the transaction log entry which locks the injection. Is <c>null</c>, if injection is not locked.
        /// </summary>
        ITransactionLogEntry LockLogEntry { get; }

        /// <summary>
        /// Gets the associated <see cref="IAuditTrail"/>, that is produced by the hardware device during execution of an instrument method and injection; Returns 
        /// null if an audit trail does not exist.
        /// </summary>
        IAuditTrail AuditTrail { get; }

        /// <summary>
        /// Apply the specified sequence defaults to the injection.
        /// </summary>
        /// <param name="seq">The sequence.</param>
        void ApplySequenceDefaults(ISequence seq);

        /// <summary>
        /// Apply the specified sequence defaults to the injection.
        /// </summary>
        /// <param name="seq">The sequence.</param>
        /// <param name="adjustValues">if set to <c>true</c> format values according to their corresponding definition in the sequence.</param>
        void ApplySequenceDefaults(ISequence seq, bool adjustValues);

        /// <summary>
        /// Enumerate all available channels for an injection.
        /// </summary>
        /// <param name="evaluationChannelsOnly">include only evaluation channels (true) or devices channels only (false)</param>
        /// <param name="onlyMs">include only Ms channels (true).</param>
        IEnumerable<string> GetAvailableChannelNames(bool evaluationChannelsOnly, bool onlyMs);

        #endregion 
    }
}
