/*
 * Holds the privilege identifiers as public constant strings and has no methods or state. Each
 * value repeats its member name letter for letter, except ExportCmbx. The values fit the string
 * privilegeId parameter of ILogon's HasPrivilege, HasPrivilegeForOrgUnit, CheckPrivilege and
 * CheckPrivilegeForOrgUnit, so a check can read logon.CheckPrivilege(Privileges.CreateFolder)
 * instead of using a bare literal. The area comments only group the lines for the reader and have
 * no effect on any value.
 */
namespace Brimerel.Chromeleon.Sdk.UserManagement
{
    /// <summary>
    /// Holds all known privileges.
    /// </summary>
    public static class Privileges
    {
        // Administration
        public const string ModifyServerSecurity = "ModifyServerSecurity";
        /// <summary>
        /// These are const fields, so the compiler copies each string into every assembly that
        /// references it at build time. Changing a value therefore only reaches callers once they
        /// are rebuilt. Renaming a member while keeping its value leaves the identifier that gets
        /// checked unchanged.
        /// </summary>
        public const string ModifyInstrumentSecurity = "ModifyInstrumentSecurity";
        public const string ModifyInstrumentConfiguration = "ModifyInstrumentConfiguration";

        // Panel Editor
        public const string CreatePanel = "CreatePanel";
        public const string DeletePanel = "DeletePanel";
        public const string DesignPanel = "DesignPanel";
        /// <summary>
        /// AddPanel, ExportPanel and ImportPanel are separate strings with no link to CreatePanel
        /// or DesignPanel. This class encodes no hierarchy between privileges, so holding one
        /// implies nothing about another as far as this code goes.
        /// </summary>
        public const string AddPanel = "AddPanel";
        public const string ExportPanel = "ExportPanel";
        public const string ImportPanel = "ImportPanel";

        // Instrument
        public const string CreateInstrumentMethod = "CreateInstrumentMethod";
        public const string DeleteInstrumentMethod = "DeleteInstrumentMethod";
        public const string ModifyInstrumentMethod = "ModifyInstrumentMethod";
        public const string ModifyInstrumentMethodScript = "ModifyInstrumentMethodScript";
        public const string CopyInstrumentMethod = "CopyInstrumentMethod";
        public const string MoveInstrumentMethod = "MoveInstrumentMethod";
        public const string RenameInstrumentMethod = "RenameInstrumentMethod";
        /// <summary>
        /// The audit-trail privileges reuse the Copy/Move/Delete/Rename pattern of the
        /// instrument-method ones. Each is still a distinct string, for example
        /// "CopyInstrumentAuditTrail" versus "CopyInstrumentMethod".
        /// </summary>
        public const string CopyInstrumentAuditTrail = "CopyInstrumentAuditTrail";
        public const string MoveInstrumentAuditTrail = "MoveInstrumentAuditTrail";
        public const string DeleteInstrumentAuditTrail = "DeleteInstrumentAuditTrail";
        public const string RenameInstrumentAuditTrail = "RenameInstrumentAuditTrail";
        public const string ControlInstrument = "ControlInstrument";
        public const string TakeOverInstrumentControl = "TakeOverInstrumentControl";
        public const string QueueControl = "QueueControl";
        /// <summary>
        /// This is its own identifier and not a combination of ControlInstrument and QueueControl.
        /// Nothing here derives one string from others.
        /// </summary>
        public const string ControlInstrumentWhileQueueIsRunning = "ControlInstrumentWhileQueueIsRunning";
        public const string ChangePerformanceLimit = "ChangePerformanceLimit";
        public const string ChangeQualificationInterval = "ChangeQualificationInterval";
        public const string OverrideQualification = "OverrideQualification";
        public const string ApproveQualification = "ApproveQualification";
        public const string ManualInjection = "ManualInjection";
        public const string ExecuteOnDemandAutoTune = "ExecuteOnDemandAutoTune";
        public const string ExecuteOnDemandManualTune = "ExecuteOnDemandManualTune";
        public const string ExecuteAutoTuneWithinSequence = "ExecuteAutoTuneWithinSequence";
        public const string OverrideFailedDiagnostics = "OverrideFailedDiagnostics";
        public const string ScheduleHealthCheck = "ScheduleHealthCheck";
        	
        /// <summary>
        /// These four overview constants follow a blank line and have no area comment of their own.
        /// The nearest heading is Instrument, and the grouping is layout only.
        /// </summary>
        public const string ShowLocalInstrumentsOverview = "ShowLocalInstrumentsOverview";
        public const string ShowAllInstrumentsOverview = "ShowAllInstrumentsOverview";
        public const string ShowFavoriteInstrumentsOverview = "ShowFavoriteInstrumentsOverview";
        public const string UnrestrictedInstrumentsInOverview = "UnrestrictedInstrumentsInOverview";

        // Data Vault
        public const string CreateDataVault = "CreateDataVault";
        /// <summary>
        /// A single identifier covers both mounting and dismounting. No separate Mount or Dismount
        /// constant exists in this class.
        /// </summary>
        public const string MountDismountDataVault = "MountDismountDataVault";
        public const string RenameDataVault = "RenameDataVault";
        public const string ModifyHistoryAndVersioningMode = "ModifyHistoryAndVersioningMode";
        public const string ModifyDataVaultSecuritySettings = "ModifyDataVaultSecuritySettings";
        public const string ModifyDataVaultCustomVariables = "ModifyDataVaultCustomVariables";
        public const string RestoreVersions = "RestoreVersions";
        public const string ModifyDataVaultCustomFormulas = "ModifyDataVaultCustomFormulas";

        // Folder
        public const string CreateFolder = "CreateFolder";
        public const string DeleteFolder = "DeleteFolder";
        public const string RenameFolder = "RenameFolder";
        public const string CopyFolder = "CopyFolder";
        public const string MoveFolder = "MoveFolder";
        public const string LockFolder = "LockFolder";
        public const string UnlockFolder = "UnlockFolder";
        public const string ModifyFolderSecuritySettings = "ModifyFolderSecuritySettings";

        // Query
        public const string CreateQuery = "CreateQuery";
        public const string DeleteQuery = "DeleteQuery";
        public const string ModifyQuery = "ModifyQuery";
        public const string CopyQuery = "CopyQuery";
        public const string MoveQuery = "MoveQuery";
        public const string ExecuteQuery = "ExecuteQuery";
        public const string RenameQuery = "RenameQuery";

        // Sequence
        public const string CreateSequenceFromWorklist = "CreateSequenceFromWorklist";
        /// <summary>
        /// CreateSequence and its Via-variants are independent strings. "CreateSequenceViaSaveAs"
        /// is a prefix of "CreateSequenceViaSaveAsRawData", so code that matched by prefix rather
        /// than whole value would confuse the two.
        /// </summary>
        public const string CreateSequence = "CreateSequence";
        public const string CreateSequenceViaWizard = "CreateSequenceViaWizard";
        public const string CreateSequenceViaEWorkflow = "CreateSequenceViaEWorkflow";
        public const string CreateSequenceViaSaveAs = "CreateSequenceViaSaveAs";
        public const string CreateSequenceViaSaveAsRawData = "CreateSequenceViaSaveAsRawData";
        public const string CreateSequenceFromInjectionQueryResults = "CreateSequenceFromInjectionQueryResults";
        public const string ModifySequence = "ModifySequence";
        public const string ModifyRunningSequence = "ModifyRunningSequence";
        public const string RenameSequence = "RenameSequence";
        public const string RenameSequenceWithRawData = "RenameSequenceWithRawData";
        public const string CopySequence = "CopySequence";
        public const string ReplicateEWorkflowSequence = "ReplicateEWorkflowSequence";
        public const string MoveSequence = "MoveSequence";
        public const string DeleteSequence = "DeleteSequence";
        public const string DeleteLockedSequence = "DeleteLockedSequence";
        /// <summary>
        /// Lock and unlock are kept as a pair of separate identifiers here and for injections,
        /// folders and report templates (Protect/Unprotect). Adding one side of such a pair does
        /// not create the other.
        /// </summary>
        public const string LockSequence = "LockSequence";
        public const string UnlockSequence = "UnlockSequence";
        public const string ManageSequenceVariables = "ManageSequenceVariables";
        public const string ModifyUpdateVisibleViews = "ModifyUpdateVisibleViews";
        public const string ManualSequenceUpload = "ManualSequenceUpload";
        
        // Unfinished Sequence - Injection Level
        public const string LockInjections = "LockInjections";
        /// <summary>
        /// These constants sit under the Unfinished Sequence heading, while the ones below sit
        /// under Finished Sequence. The heading is not part of the value, so
        /// "DeleteFinishedInjection" differs from the others only by its own letters.
        /// </summary>
        public const string UnlockInjections = "UnlockInjections";
        public const string CopyInjection = "CopyInjection";
        public const string AddNewInjection = "AddNewInjection";
        
        // Finished Sequence - Injection Level
        public const string InsertInjectionBetweenFinished = "InsertInjectionBetweenFinished";
        public const string ModifyFinishedInjection = "ModifyFinishedInjection";
        public const string ModifyFinishedInjectionStatus = "ModifyFinishedInjectionStatus";
        public const string DeleteFinishedInjection = "DeleteFinishedInjection";
        // Channel Level (Unfinished and Finished Sequences)
        public const string DeleteIndividualChannelAuditTrail = "DeleteIndividualChannelAuditTrail";

        // Electronic Workflow
        public const string CreateEWorkflow = "CreateEWorkflow";
        public const string ModifyEWorkflow = "ModifyEWorkflow";
        public const string RenameEWorkflow = "RenameEWorkflow";
        public const string DeleteEWorkflow = "DeleteEWorkflow";
        public const string ExecuteEWorkflow = "ExecuteEWorkflow";
        /// <summary>
        /// The three RunEWorkflow constants are parallel identifiers, one per suffix. The class
        /// does not order them or relate them to ExecuteEWorkflow.
        /// </summary>
        public const string RunEWorkflowInDevelopment = "RunEWorkflowInDevelopment";
        public const string RunEWorkflowReadyForUse = "RunEWorkflowReadyForUse";
        public const string RunEWorkflowRetired = "RunEWorkflowRetired";
        public const string SendEWorkflowToFile = "SendEWorkflowToFile";
        public const string ImportEWorkflowFromFile = "ImportEWorkflowFromFile";
        public const string EWorkflowOverrideAccessControl = "EWorkflowOverrideAccessControl";
        public const string ModifyEWorkflowUpdateVisibleViews = "ModifyEWorkflowUpdateVisibleViews";

        // Interactive Integration
        public const string ManipulatePeaks = "ManipulatePeaks";
        public const string DeletePeakManipulations = "DeletePeakManipulations";
        /// <summary>
        /// The name is used as it stands, and its value is the member name unchanged.
        /// </summary>
        public const string EditInjectionSpecificXicDetectionSettings = "EditInjectionSpecificXicDetectionSettings";

        // Processing Method
        public const string CreateProcessingMethod = "CreateProcessingMethod";
        public const string DeleteProcessingMethod = "DeleteProcessingMethod";
        public const string ModifyProcessingMethod = "ModifyProcessingMethod";
        public const string CopyProcessingMethod = "CopyProcessingMethod";
        public const string MoveProcessingMethod = "MoveProcessingMethod";
        public const string RenameProcessingMethod = "RenameProcessingMethod";

        // Quantification Method
        public const string ManageComponentVariables = "ManageComponentVariables";
        /// <summary>
        /// Only these two constants appear under Quantification Method. They are listed after the
        /// Processing Method group but are unrelated to it in code.
        /// </summary>
        public const string UpdateDetectionAlgorithmVersion = "UpdateDetectionAlgorithmVersion";

        // Spectral Library
        public const string CreateSpectralLibrary = "CreateSpectralLibrary";
        public const string DeleteSpectralLibrary = "DeleteSpectralLibrary";
        public const string ModifySpectralLibrary = "ModifySpectralLibrary";
        public const string CopySpectralLibrary = "CopySpectralLibrary";
        public const string MoveSpectralLibrary = "MoveSpectralLibrary";
        public const string RenameSpectralLibrary = "RenameSpectralLibrary";
        public const string AddSpectrum = "AddSpectrum";
        public const string DeleteSpectrum = "DeleteSpectrum";

        // Report
        // Report Template
        public const string CreateReportTemplate = "CreateReportTemplate"; 
        /// <summary>
        /// The bare Report heading above has no constants directly under it. Report Template and
        /// the headings after it are the groups that hold values.
        /// </summary>
        public const string DeleteReportTemplate = "DeleteReportTemplate";
        public const string ModifyReportTemplate = "ModifyReportTemplate";
        public const string RenameReportTemplate = "RenameReportTemplate";
        public const string CopyReportTemplate = "CopyReportTemplate";
        public const string MoveReportTemplate = "MoveReportTemplate";
        public const string ProtectReportTemplate = "ProtectReportTemplate";
        public const string UnprotectReportTemplate = "UnprotectReportTemplate";
        
        // Electronic Report
        public const string CreateElectronicReport = "CreateElectronicReport";
        public const string DeleteElectronicReport = "DeleteElectronicReport";
        public const string CopyElectronicReport = "CopyElectronicReport";
        public const string MoveElectronicReport = "MoveElectronicReport";
        public const string PrintElectronicReport = "PrintElectronicReport";
        public const string ExportElectronicReport = "ExportElectronicReport";

        // Report Distribution
        public const string GeneralPrint = "GeneralPrint";
        /// <summary>
        /// Each value keeps the exact casing of its member name, for example "ExportPDF" and
        /// "ExportAnDI", not "ExportPdf" or "ExportAndi". New export constants should keep the
        /// value identical to the name in the same way.
        /// </summary>
        public const string ExportPDF = "ExportPDF";
        public const string ExportXLS = "ExportXLS";
        public const string ExportText = "ExportText";
        public const string ExportAnDI = "ExportAnDI";
        public const string ExportGAML = "ExportGAML";
        public const string ExportRAW = "ExportRAW";
        /// <summary>
        /// The value is "ExportChromeleonData", the same string as the ExportChromeleonData
        /// constant in the Chromatographic Data Management group. Checks made through either name
        /// therefore ask about one identifier, and editing only one of them would split them.
        /// Because both are compile-time constants with equal values, they cannot both appear as
        /// case labels in one switch, since the compiler rejects a duplicate case.
        /// </summary>
        public const string ExportCmbx = "ExportChromeleonData";
        public const string ExportADF = "ExportADF";
        public const string PrintExportUnsavedData = "PrintExportUnsavedData";

        // Report Scheduling
        public const string CallExternalProgram = "CallExternalProgram";

        // Report Customization
        public const string ModifyDefaultPrintSettings = "ModifyDefaultPrintSettings";
        public const string ModifyDefaultExportSettings = "ModifyDefaultExportSettings";
        /// <summary>
        /// AllowFormulaCustomization and ModifyReportingCustomFormulas are separate from
        /// ModifyDataVaultCustomFormulas in the Data Vault group. The three share no value or
        /// prefix rule.
        /// </summary>
        public const string AllowFormulaCustomization = "AllowFormulaCustomization";
        public const string ModifyReportingCustomFormulas = "ModifyReportingCustomFormulas";

        // View Settings
        public const string CreateViewSettings = "CreateViewSettings";
        public const string DeleteViewSettings = "DeleteViewSettings";
        public const string ModifyViewSettings = "ModifyViewSettings";
        public const string RenameViewSettings = "RenameViewSettings";
        public const string CopyViewSettings = "CopyViewSettings";
        public const string MoveViewSettings = "MoveViewSettings";

        // Data Approval
        public const string SubmitResults = "SubmitResults";
        /// <summary>
        /// Submit, review and approve each have a matching Undo constant below. They are six
        /// independent strings, and this class applies no ordering among them.
        /// </summary>
        public const string ReviewResults = "ReviewResults";
        public const string ApproveResults = "ApproveResults";
        public const string UndoSubmittedResults = "UndoSubmittedResults";
        public const string UndoReviewedResults = "UndoReviewedResults";
        public const string UndoApprovedResults = "UndoApprovedResults";
        public const string ModifySignatureRequirements = "ModifySignatureRequirements";

        // Chromatographic Data Management
        public const string ImportChromeleonData = "ImportChromeleonData";
        /// <summary>
        /// This string equals the value of ExportCmbx, so the two members name a single identifier.
        /// </summary>
        public const string ExportChromeleonData = "ExportChromeleonData";
        public const string ImportNonChromeleonData = "ImportNonChromeleonData";

        // Process Chain
        public const string ModifySequenceNotificationSettings = "ModifySequenceNotificationSettings";

        // Communication Server
        public const string ManageUserDatabase = "ManageUserDatabase";
        /// <summary>
        /// ManageUserDatabase and ManageLicenses sit under Communication Server. Like every group,
        /// the heading is not reflected in the value.
        /// </summary>
        public const string ManageLicenses = "ManageLicenses";

        // Global Policies
        public const string ManageGlobalPolicies = "ManageGlobalPolicies";

        // Scheduler
        public const string ManageScheduler = "ManageScheduler";

        // E-Workflow Tags
        public const string ManageEWorkflowTags = "ManageEWorkflowTags";

        /// <summary>
        /// These constants and those down to RevokeLock have no area comment of their own. Their
        /// placement after the E-Workflow Tags group is layout only and does not tie them to
        /// ManageEWorkflowTags.
        /// </summary>
        public const string ManagePrivilegedActions = "ManagePrivilegedActions";
        public const string PrivilegedActionsOverwriteStandardComment = "PrivilegedActionsOverwriteStandardComment";

        public const string ModifyGlobalSecuritySettings = "ModifyGlobalSecuritySettings";

        /// <summary>
        /// BreakLock and RevokeLock are general identifiers not tied to an item type. They are
        /// distinct from item-specific ones such as UnlockFolder or UnlockSequence.
        /// </summary>
        public const string BreakLock = "BreakLock";
        public const string RevokeLock = "RevokeLock";

        // Client Configuration
        public const string ManageMaintenanceWindow = "ManageMaintenanceWindow";
        public const string ManageUpdaterServiceAndRepository = "ManageUpdaterServiceAndRepository";
        public const string ManageUserInterface = "ManageUserInterface";
        /// <summary>
        /// UseClientUserInterface differs from ManageUserInterface only in its verb and prefix, so
        /// the whole value must be compared.
        /// </summary>
        public const string UseClientUserInterface = "UseClientUserInterface";

        // ProcessAnalyzer Integration
        public const string ProcessAnalyzerConfigure = "ProcessAnalyzerConfigure";
        /// <summary>
        /// When adding a privilege, give it a new member and a value equal to that name. The
        /// compiler rejects duplicate member names but accepts duplicate values, as ExportCmbx
        /// shows, so it will not catch two members sharing one string.
        /// </summary>
        public const string ProcessAnalyzerStart = "ProcessAnalyzerStart";
        public const string ProcessAnalyzerStop = "ProcessAnalyzerStop";
    }
}
