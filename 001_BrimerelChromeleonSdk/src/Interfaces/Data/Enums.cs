namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// How an item is added to a new parent.
    /// </summary>
    public enum AddOperation
    {
        Move,
        CopyCurrentVersion,
        CopyAllVersions
    }

    /// <summary>
    /// The run status of an injection.
    /// </summary>
    public enum InjectionStatus
    {
        Single,
        Multiple,
        Idle,
        Running,
        Finished,
        Interrupted,
        Cleared
    }

    /// <summary>
    /// The type of an injection.
    /// </summary>
    public enum InjectionType
    {
        Unknown,
        Blank,
        Calibration,
        CheckStandard,
        Matrix,
        Spiked,
        Unspiked,
        Validate
    }

    /// <summary>
    /// The signature steps of an electronic report.
    /// </summary>
    [System.Flags]
    public enum SignatureStatus
    {
        Unsigned = 0,
        Submitted = 1,
        Reviewed = 2,
        Approved = 4
    }

    /// <summary>
    /// The operation that an audit trail entry records.
    /// </summary>
    public enum ItemOperation
    {
        Unknown,
        Create,
        Modify,
        Rename,
        Move,
        Copy,
        Delete,
        Restore
    }

    /// <summary>
    /// The state of a workflow.
    /// </summary>
    public enum ProcedureState
    {
        InDevelopment,
        ReadyForUse,
        Active,
        Retired
    }

    /// <summary>
    /// The outcome of updating type definitions.
    /// </summary>
    public enum TypeUpdateResult
    {
        Unchanged,
        Successful,
        Error
    }
}
