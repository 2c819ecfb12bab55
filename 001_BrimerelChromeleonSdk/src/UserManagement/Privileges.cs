/*
 * Defines the system-wide privilege names as public string constants in one static class, sorted
 * by #region blocks into admin, panel, instrument, data vault, server and module areas. The class
 * holds no state and no methods, so callers only read values and no call order matters. Each value
 * is the exact text of its identifier, except ExportCmbx, whose value is "ExportChromeleonData".
 * Because the members are const, C# copies each value into every assembly compiled against it, so
 * a changed literal reaches a caller only after that caller is rebuilt.
 */
using System.Diagnostics.CodeAnalysis;
// ReSharper disable InconsistentNaming
namespace Brimerel.Chromeleon.Sdk.UserManagement
{
    /// <summary>
    /// This class consists of the private action constants that are not related with a single object but with the system as a whole like for exampel overriding a failed diagnostic (applies to the whole system) and not like changing the performance limit of a certain detector.
    /// Many actions need a privilege for the object itself (e.G. Folder) and one to modify it (Modifyfolder). Those related to a single object are managed by the object itself. 
    /// </summary>
    public static class Privileges
    {
        #region Admin
        /// <summary>
        /// Renaming the identifier leaves the string value as it is, so anything that stored or
        /// compares "ModifyServerSecurity" keeps working. Editing the literal changes the value
        /// that every consumer sees once it is rebuilt, and already stored text no longer equals
        /// it.
        /// </summary>
        public const string ModifyServerSecurity = "ModifyServerSecurity"; // also related to instruments for the security template repository, but also covered here!
        /// <summary>
        /// Instrument security and instrument configuration are two separate strings, and nothing
        /// in this class links them. Any assignment or check therefore has to name each one on its
        /// own.
        /// </summary>
        public const string ModifyInstrumentSecurity = "ModifyInstrumentSecurity";
        public const string ModifyInstrumentConfiguration = "ModifyInstrumentConfiguration";
        #endregion

        #region Panels and network elements

        /// <summary>
        /// The six panel strings are independent values. DesignPanel and AddPanel do not share a
        /// prefix with each other or with CreatePanel, so grouping panel actions by prefix needs
        /// the common "Panel" suffix.
        /// </summary>
        public const string CreatePanel = "CreatePanel";
        public const string DeletePanel = "DeletePanel";
        public const string DesignPanel = "DesignPanel";
        public const string AddPanel = "AddPanel"; // e.G. to a shared panel
        public const string ExportPanel = "ExportPanel";
        public const string ImportPanel = "ImportPanel";

        #endregion

        #region Instrument

        #region Methods
        /// <summary>
        /// ModifyInstrumentMethod is a leading substring of ModifyInstrumentMethodScript. Only
        /// exact equality tells them apart: a StartsWith or Contains test on the shorter value also
        /// matches the script variant.
        /// </summary>
        public const string CreateInstrumentMethod = "CreateInstrumentMethod";
        public const string DeleteInstrumentMethod = "DeleteInstrumentMethod";
        public const string ModifyInstrumentMethod = "ModifyInstrumentMethod";
        public const string ModifyInstrumentMethodScript = "ModifyInstrumentMethodScript";
        public const string CopyInstrumentMethod = "CopyInstrumentMethod";
        public const string MoveInstrumentMethod = "MoveInstrumentMethod";
        public const string RenameInstrumentMethod = "RenameInstrumentMethod";
        #endregion

        #region Audit Trails
        /// <summary>
        /// These audit trail strings are unrelated to DeleteIndividualChannelAuditTrail in the
        /// Injections group, even though the names are alike. Text equality, not the region,
        /// decides which value a comparison hits.
        /// </summary>
        public const string CopyInstrumentAuditTrail = "CopyInstrumentAuditTrail";
        public const string MoveInstrumentAuditTrail = "MoveInstrumentAuditTrail";
        public const string DeleteInstrumentAuditTrail = "DeleteInstrumentAuditTrail";
        public const string RenameInstrumentAuditTrail = "RenameInstrumentAuditTrail";
        #endregion

        #region Controls
        /// <summary>
        /// ControlInstrument is a leading substring of ControlInstrumentWhileQueueIsRunning, so the
        /// longer value would also pass a prefix test meant for plain control.
        /// TakeOverInstrumentControl does not start with ControlInstrument and is never matched
        /// that way.
        /// </summary>
        public const string ControlInstrument = "ControlInstrument";
        public const string TakeOverInstrumentControl = "TakeOverInstrumentControl"; // Aufgabe der Kontrolle über das Gerät durch einen anderen Client erzwingen
        public const string QueueControl = "QueueControl";
        public const string ControlInstrumentWhileQueueIsRunning = "ControlInstrumentWhileQueueIsRunning"; // Allows to control the instrument while the instrument is uploaded -> used normally if you want to use other privileges, more fine grained
        #endregion

        #region Qualification and Diagnostics
        /// <summary>
        /// OverrideQualification and ApproveQualification are independent values. Nothing here
        /// orders them or makes one depend on the other; any such rule would have to live where the
        /// strings are compared.
        /// </summary>
        public const string ChangePerformanceLimit = "ChangePerformanceLimit";
        public const string ChangeQualificationInterval = "ChangeQualificationInterval";
        public const string OverrideQualification = "OverrideQualification"; //e.G. Manual one
        public const string ApproveQualification = "ApproveQualification";
        public const string ManualInjection = "ManualInjection";
        /// <summary>
        /// On-demand tuning is split into separate auto and manual values.
        /// ExecuteAutoTuneWithinSequence does not begin with ExecuteOnDemand, so grouping tune
        /// rights by that prefix leaves it out.
        /// </summary>
        public const string ExecuteOnDemandAutoTune = "ExecuteOnDemandAutoTune";
        public const string ExecuteOnDemandManualTune = "ExecuteOnDemandManualTune";
        public const string ExecuteAutoTuneWithinSequence = "ExecuteAutoTuneWithinSequence";
        public const string OverrideFailedDiagnostics = "OverrideFailedDiagnostics";
        public const string ScheduleHealthCheck = "ScheduleHealthCheck";
        #endregion

        #region Overview and Panel Commands
        /// <summary>
        /// Three overview values share the Show prefix. UnrestrictedInstrumentsInOverview does not,
        /// so a Show-based grouping skips it.
        /// </summary>
        public const string ShowLocalInstrumentsOverview = "ShowLocalInstrumentsOverview";
        public const string ShowAllInstrumentsOverview = "ShowAllInstrumentsOverview";
        public const string ShowFavoriteInstrumentsOverview = "ShowFavoriteInstrumentsOverview";
        public const string UnrestrictedInstrumentsInOverview = "UnrestrictedInstrumentsInOverview";
        #endregion

        #endregion

        #region Data Vault / Data Archive

        #region Data Vaults

        /// <summary>
        /// MountDismountDataVault covers both directions in one value. Folders, sequences and
        /// injections below use separate Lock and Unlock strings instead.
        /// </summary>
        public const string CreateDataVault = "CreateDataVault";
        public const string MountDismountDataVault = "MountDismountDataVault";
        public const string RenameDataVault = "RenameDataVault";
        public const string ModifyHistoryAndVersioningMode = "ModifyHistoryAndVersioningMode";
        public const string ModifyDataVaultSecuritySettings = "ModifyDataVaultSecuritySettings";
        public const string ModifyDataVaultCustomVariables = "ModifyDataVaultCustomVariables";
        public const string RestoreVersions = "RestoreVersions";
        public const string ModifyDataVaultCustomFormulas = "ModifyDataVaultCustomFormulas";
        #endregion

        #region Data Vault Folders
        /// <summary>
        /// LockFolder and UnlockFolder are distinct literals. Changing one without the other still
        /// compiles but moves only one of the pair to a new value.
        /// </summary>
        public const string CreateFolder = "CreateFolder";
        public const string DeleteFolder = "DeleteFolder";
        public const string RenameFolder = "RenameFolder";
        public const string CopyFolder = "CopyFolder";
        public const string MoveFolder = "MoveFolder";
        public const string LockFolder = "LockFolder";
        public const string UnlockFolder = "UnlockFolder";
        public const string ModifyFolderSecuritySettings = "ModifyFolderSecuritySettings";
        #endregion

        #region Queries

        /// <summary>
        /// The plain query verbs below share the Query suffix with the AT and AdminAT families.
        /// CreateQuery, CreateATQuery and CreateAdminATQuery never compare equal, so a suffix test
        /// on "Query" matches all three families at once.
        /// </summary>
        public const string CreateQuery = "CreateQuery";
        public const string DeleteQuery = "DeleteQuery";
        public const string ModifyQuery = "ModifyQuery";
        public const string CopyQuery = "CopyQuery";
        public const string MoveQuery = "MoveQuery";
        public const string ExecuteQuery = "ExecuteQuery";
        public const string RenameQuery = "RenameQuery";

        /// <summary>
        /// This AT family adds CreateATQueryReport, which has no counterpart among the plain query
        /// strings above.
        /// </summary>
        public const string CreateATQuery = "CreateATQuery";
        public const string DeleteATQuery = "DeleteATQuery";
        public const string ModifyATQuery = "ModifyATQuery";
        public const string CopyATQuery = "CopyATQuery";
        public const string MoveATQuery = "MoveATQuery";
        public const string RenameATQuery = "RenameATQuery";
        public const string CreateATQueryReport = "CreateATQueryReport";
        public const string ExecuteATQuery = "ExecuteATQuery";
        #endregion

        #region Sequences

        /// <summary>
        /// CreateSequence is a leading substring of every other Create value in this group, from
        /// CreateSequenceFromWorklist to CreateSequenceFromInjectionQueryResults. A prefix test on
        /// it matches all of them.
        /// </summary>
        public const string CreateSequenceFromWorklist = "CreateSequenceFromWorklist";
        public const string CreateSequence = "CreateSequence";
        public const string CreateSequenceViaWizard = "CreateSequenceViaWizard";
        public const string CreateSequenceViaEWorkflow = "CreateSequenceViaEWorkflow";
        public const string CreateSequenceViaSaveAs = "CreateSequenceViaSaveAs";
        public const string CreateSequenceViaSaveAsRawData = "CreateSequenceViaSaveAsRawData";
        public const string CreateSequenceFromInjectionQueryResults = "CreateSequenceFromInjectionQueryResults";

        /// <summary>
        /// ModifySequence is a leading substring of ModifySequenceAutoReportingSettings and of
        /// ModifySequenceNotificationSettings further down. Only exact equality keeps these three
        /// apart.
        /// </summary>
        public const string ModifySequence = "ModifySequence";
        public const string ModifyRunningSequence = "ModifyRunningSequence";
        /// <summary>
        /// RenameSequence is a leading substring of RenameSequenceWithRawData, so the two differ
        /// only by that suffix.
        /// </summary>
        public const string RenameSequence = "RenameSequence";
        public const string RenameSequenceWithRawData = "RenameSequenceWithRawData";

        public const string CopySequence = "CopySequence";
        /// <summary>
        /// ReplicateEWorkflowSequence sits among the copy values, but its text has no Copy or
        /// Sequence prefix in common with CopySequence.
        /// </summary>
        public const string ReplicateEWorkflowSequence = "ReplicateEWorkflowSequence";
    
        public const string MoveSequence = "MoveSequence";

        public const string DeleteSequence = "DeleteSequence";
        /// <summary>
        /// DeleteLockedSequence does not start with DeleteSequence. The two values never match each
        /// other, even under a prefix comparison.
        /// </summary>
        public const string DeleteLockedSequence = "DeleteLockedSequence";
        public const string LockSequence = "LockSequence";
        public const string UnlockSequence = "UnlockSequence";

        public const string ManageSequenceVariables = "ManageSequenceVariables";
        public const string ModifyUpdateVisibleViews = "ModifyUpdateVisibleViews"; // Auto View Settings for a sequence (only showing the chronatogramm)
        public const string ManualSequenceUpload = "ManualSequenceUpload";
        public const string ModifySequenceAutoReportingSettings = "ModifySequenceAutoReportingSettings";
        /// <summary>
        /// The value uses the plural "Sequences" while most sequence strings are singular. Because
        /// C# string equality is ordinal and case-sensitive, the exact spelling has to be
        /// reproduced wherever this value is compared or stored.
        /// </summary>
        public const string AcquireSequencesWithoutApproval = "AcquireSequencesWithoutApproval";
        #endregion

        #region Injections
        /// <summary>
        /// LockInjections and UnlockInjections are plural, while CopyInjection and AddNewInjection
        /// are singular. The literal text, not the pattern, is what any comparison has to match.
        /// </summary>
        public const string LockInjections = "LockInjections";
        public const string UnlockInjections = "UnlockInjections";
        public const string CopyInjection = "CopyInjection";
        public const string AddNewInjection = "AddNewInjection";
        public const string InsertInjectionBetweenFinished = "InsertInjectionBetweenFinished";
        /// <summary>
        /// ModifyFinishedInjection is a leading substring of ModifyFinishedInjectionStatus, so a
        /// prefix test on the first also accepts the status value.
        /// </summary>
        public const string ModifyFinishedInjection = "ModifyFinishedInjection";
        public const string ModifyFinishedInjectionStatus = "ModifyFinishedInjectionStatus";
        public const string ManuallyCreateOrDeleteChannels = "ManuallyCreateOrDeleteChannels";
        /// <summary>
        /// DeleteFinishedInjection and DeleteIndividualChannelAuditTrail are separate strings from
        /// ManuallyCreateOrDeleteChannels, which covers both creating and deleting in one value.
        /// </summary>
        public const string DeleteFinishedInjection = "DeleteFinishedInjection";
        public const string DeleteIndividualChannelAuditTrail = "DeleteIndividualChannelAuditTrail";
        #endregion

        #region eWorkflows
        /// <summary>
        /// ModifyEWorkflow is a leading substring of ModifyEWorkflowUpdateVisibleViews,
        /// ModifyEWorkflowAutoReportingSettings and ModifyEWorkflowSequencePreview, so all four
        /// pass a prefix test on it.
        /// </summary>
        public const string CreateEWorkflow = "CreateEWorkflow";
        public const string ModifyEWorkflow = "ModifyEWorkflow";
        public const string RenameEWorkflow = "RenameEWorkflow";
        public const string DeleteEWorkflow = "DeleteEWorkflow";
        public const string ExecuteEWorkflow = "ExecuteEWorkflow";
        /// <summary>
        /// The three RunEWorkflow values are separate from ExecuteEWorkflow and from one another. A
        /// Run prefix test selects these three and nothing else in the class.
        /// </summary>
        public const string RunEWorkflowInDevelopment = "RunEWorkflowInDevelopment";
        public const string RunEWorkflowReadyForUse = "RunEWorkflowReadyForUse";
        public const string RunEWorkflowRetired = "RunEWorkflowRetired";
        public const string SendEWorkflowToFile = "SendEWorkflowToFile";
        public const string ImportEWorkflowFromFile = "ImportEWorkflowFromFile";
        /// <summary>
        /// EWorkflowOverrideAccessControl starts with the object name instead of a verb, so
        /// grouping eWorkflow rights by verb prefix misses it.
        /// </summary>
        public const string EWorkflowOverrideAccessControl = "EWorkflowOverrideAccessControl";
        public const string ModifyEWorkflowUpdateVisibleViews = "ModifyEWorkflowUpdateVisibleViews";
        public const string ModifyEWorkflowAutoReportingSettings = "ModifyEWorkflowAutoReportingSettings";
        public const string ModifyEWorkflowSequencePreview = "ModifyEWorkflowSequencePreview";
        #endregion
        #region Processing Methods
        /// <summary>
        /// The peak manipulation values are separate from the ModifyPeakAndComponentTables family
        /// below. DeletePeakManipulations does not start with ManipulatePeaks.
        /// </summary>
        public const string ManipulatePeaks = "ManipulatePeaks";
        public const string DeletePeakManipulations = "DeletePeakManipulations";
        public const string EditInjectionSpecificXicDetectionSettings = "EditInjectionSpecificXicDetectionSettings";
        public const string ManuallyAssignConfirmationStatus = "ManuallyAssignConfirmationStatus";

        public const string CreateProcessingMethod = "CreateProcessingMethod";
        public const string DeleteProcessingMethod = "DeleteProcessingMethod";
        /// <summary>
        /// ModifyProcessingMethod is a leading substring of ModifyProcessingMethodRestricted and of
        /// ModifyProcessingMethodCustom, so a prefix test on it matches all three.
        /// </summary>
        public const string ModifyProcessingMethod = "ModifyProcessingMethod";
        public const string ModifyProcessingMethodRestricted = "ModifyProcessingMethodRestricted";
        public const string CopyProcessingMethod = "CopyProcessingMethod";
        public const string MoveProcessingMethod = "MoveProcessingMethod";
        public const string RenameProcessingMethod = "RenameProcessingMethod";

        public const string ManageComponentVariables = "ManageComponentVariables";
        public const string UpdateDetectionAlgorithmVersion = "UpdateDetectionAlgorithmVersion";
        
        public const string ModifyProcessingMethodCustom = "ModifyProcessingMethodCustom";
        
        /// <summary>
        /// Modify2DAndMSDetectionRelatedSettings and Modify2DCriteria both begin with "Modify2D".
        /// Only exact equality separates the two.
        /// </summary>
        public const string Modify2DAndMSDetectionRelatedSettings = "Modify2DAndMSDetectionRelatedSettings";
        public const string Modify2DCriteria = "Modify2DCriteria";
        public const string ModifyGlobalCalibrationSettings = "ModifyGlobalCalibrationSettings";
        public const string ModifyCalibrationLevels = "ModifyCalibrationLevels";
        public const string ModifyCalibrationType = "ModifyCalibrationType";
        public const string ModifyChromatogramSubtractionRelatedSettings = "ModifyChromatogramSubtractionRelatedSettings";

        public const string ModifyCustomRulesCriteria = "ModifyCustomRulesCriteria";
        /// <summary>
        /// These six values share the long prefix ModifyGeneralAdvancedSettings and differ only in
        /// their last word. Each has to be compared in full.
        /// </summary>
        public const string ModifyGeneralAdvancedSettingsComment = "ModifyGeneralAdvancedSettingsComment";
        public const string ModifyGeneralAdvancedSettingsAmountInterp = "ModifyGeneralAdvancedSettingsAmountInterp";
        public const string ModifyGeneralAdvancedSettingsDelayTime = "ModifyGeneralAdvancedSettingsDelayTime";
        public const string ModifyGeneralAdvancedSettingsRetentionTime = "ModifyGeneralAdvancedSettingsRetentionTime";
        public const string ModifyGeneralAdvancedSettingsPeakWidth = "ModifyGeneralAdvancedSettingsPeakWidth";
        public const string ModifyGeneralAdvancedSettingsMatrixCorr = "ModifyGeneralAdvancedSettingsMatrixCorr";
        public const string ModifyIsotopicDotProductCriteria = "ModifyIsotopicDotProductCriteria";
        public const string ModifyMassAccuracyCriteria = "ModifyMassAccuracyCriteria";
        public const string ModifyIPDSettings = "ModifyIPDSettings";
        public const string ModifyMSLibraryScreeningRelatedSettings = "ModifyMSLibraryScreeningRelatedSettings";
        public const string ModifyIonRatioSetting = "ModifyIonRatioSetting";
        public const string ModifyMSSettings = "ModifyMSSettings";
        public const string ModifyNTMSSettings = "ModifyNTMSSettings";
        
        /// <summary>
        /// AddRemovePeaksAndComponents covers both adding and removing in one value. Each table
        /// column edit below has its own ModifyPeakAndComponentTables string.
        /// </summary>
        public const string AddRemovePeaksAndComponents = "AddRemovePeaksAndComponents";
        /// <summary>
        /// The ModifyPeakAndComponentTables values run through the column names one per string.
        /// Adding a column check means adding a new constant here, since nothing derives these
        /// values.
        /// </summary>
        public const string ModifyPeakAndComponentTablesName = "ModifyPeakAndComponentTablesName";
        public const string ModifyPeakAndComponentTablesRT = "ModifyPeakAndComponentTablesRT";
        public const string ModifyPeakAndComponentTablesWindow = "ModifyPeakAndComponentTablesWindow";
        public const string ModifyPeakAndComponentTablesChannel = "ModifyPeakAndComponentTablesChannel";
        public const string ModifyPeakAndComponentTablesType = "ModifyPeakAndComponentTablesType";
        public const string ModifyPeakAndComponentTablesComment = "ModifyPeakAndComponentTablesComment";
        public const string ModifyPeakAndComponentTablesCharge = "ModifyPeakAndComponentTablesCharge";
        public const string ModifyPeakAndComponentTablesLeftRightLimit = "ModifyPeakAndComponentTablesLeftRightLimit";
        public const string ModifyPeakAndComponentTablesFactor = "ModifyPeakAndComponentTablesFactor";
        public const string ModifyPeakAndComponentTablesRetIndex = "ModifyPeakAndComponentTablesRetIndex";
        public const string ModifyPeakAndComponentTablesRefUVSpectrum = "ModifyPeakAndComponentTablesRefUVSpectrum";
        public const string ModifyPeakAndComponentTablesConcUnit = "ModifyPeakAndComponentTablesConcUnit";
        public const string ModifyPeakAndComponentTablesPrevRT = "ModifyPeakAndComponentTablesPrevRT";
        public const string ModifyPeakAndComponentTablesMolMass = "ModifyPeakAndComponentTablesMolMass";
        public const string ModifyPeakAndComponentTablesCAS = "ModifyPeakAndComponentTablesCAS";
        public const string ModifyPeakAndComponentTablesChemFormula = "ModifyPeakAndComponentTablesChemFormula";
        public const string ModifyPeakAndComponentTablesXICs = "ModifyPeakAndComponentTablesXICs";
        public const string ModifyPeakAndComponentTablesPeptideGroup = "ModifyPeakAndComponentTablesPeptideGroup";
        public const string ModifyPeakAndComponentTablesRefMSSpectrum = "ModifyPeakAndComponentTablesRefMSSpectrum";
        public const string ModifyPeakAndComponentTablesRTSRatioTol = "ModifyPeakAndComponentTablesRTSRatioTol";
        /// <summary>
        /// ManagedCustomVariables and AllCustomVariables are separate values, and neither contains
        /// the other. Holding one string says nothing about the other unless the comparing code
        /// makes it so.
        /// </summary>
        public const string ModifyPeakAndComponentTablesManagedCustomVariables = "ModifyPeakAndComponentTablesManagedCustomVariables";
        public const string ModifyPeakAndComponentTablesAllCustomVariables = "ModifyPeakAndComponentTablesAllCustomVariables";
        /// <summary>
        /// These remaining Modify values start with ModifyPeak but not with
        /// ModifyPeakAndComponentTables. A test on the shorter prefix catches them together with
        /// the table values above.
        /// </summary>
        public const string ModifyPeakApexAlignmentCriteria = "ModifyPeakApexAlignmentCriteria";
        public const string ModifyPeakFilteringCriteria = "ModifyPeakFilteringCriteria";
        public const string ModifyPeakGroupsRelatedSettings = "ModifyPeakGroupsRelatedSettings";
        public const string ModifyPeakTrackingRelatedSettings = "ModifyPeakTrackingRelatedSettings";
        public const string ModifyPerComponentCompositeScoringSetting = "ModifyPerComponentCompositeScoringSetting";
        public const string ModifyQDCalibrationRelatedSettings = "ModifyQDCalibrationRelatedSettings";
        public const string ModifySSTIRCRelatedSettings = "ModifySSTIRCRelatedSettings";
        public const string ModifyScoringResultCriteria = "ModifyScoringResultCriteria";
        public const string ModifyUVSettingsRelatedSettings = "ModifyUVSettingsRelatedSettings";
        public const string ModifyUVSpectralLibraryScreeningRelatedSettings = "ModifyUVSpectralLibraryScreeningRelatedSettings";
        #endregion

        #region Spectral Libraries

        /// <summary>
        /// The library-level values here are separate from the spectrum-level values AddSpectrum
        /// and DeleteSpectrum below.
        /// </summary>
        public const string CreateSpectralLibrary = "CreateSpectralLibrary";
        public const string DeleteSpectralLibrary = "DeleteSpectralLibrary";
        public const string ModifySpectralLibrary = "ModifySpectralLibrary";
        public const string CopySpectralLibrary = "CopySpectralLibrary";
        public const string MoveSpectralLibrary = "MoveSpectralLibrary";
        public const string RenameSpectralLibrary = "RenameSpectralLibrary";

        public const string AddSpectrum = "AddSpectrum";
        public const string DeleteSpectrum = "DeleteSpectrum";
        #endregion

        #region Report Templates
        /// <summary>
        /// ProtectReportTemplate and UnprotectReportTemplate are independent literals with no
        /// shared prefix. Each has to be named on its own.
        /// </summary>
        public const string CreateReportTemplate = "CreateReportTemplate";
        public const string DeleteReportTemplate = "DeleteReportTemplate";
        public const string ModifyReportTemplate = "ModifyReportTemplate";
        public const string RenameReportTemplate = "RenameReportTemplate";
        public const string CopyReportTemplate = "CopyReportTemplate";
        public const string MoveReportTemplate = "MoveReportTemplate";
        public const string ProtectReportTemplate = "ProtectReportTemplate";
        public const string UnprotectReportTemplate = "UnprotectReportTemplate";
        #endregion

        #region Electronic Report

        /// <summary>
        /// ExportElectronicReport lives apart from the format export values in Print and Export,
        /// and none of those begins with it.
        /// </summary>
        public const string CreateElectronicReport = "CreateElectronicReport";
        public const string DeleteElectronicReport = "DeleteElectronicReport";
        public const string CopyElectronicReport = "CopyElectronicReport";
        public const string MoveElectronicReport = "MoveElectronicReport";
        public const string PrintElectronicReport = "PrintElectronicReport";

        public const string ExportElectronicReport = "ExportElectronicReport";
        #endregion

        #region Print and Export
        public const string GeneralPrint = "GeneralPrint";
        // export privileges seperate for these 5 lines
        public const string ExportPDF = "ExportPDF";
        public const string ExportXLS = "ExportXLS";
        public const string ExportText = "ExportText";
        public const string ExportAnDI = "ExportAnDI";
        public const string ExportGAML = "ExportGAML";
        public const string ExportRAW = "ExportRAW";
        /// <summary>
        /// The value here is "ExportChromeleonData", the same text as the ExportChromeleonData
        /// constant in the Import group. Any comparison by value treats both identifiers as one
        /// privilege, and changing either literal alone splits them.
        /// </summary>
        public const string ExportCmbx = "ExportChromeleonData";
        public const string ExportADF = "ExportADF";
        /// <summary>
        /// One value covers both printing and exporting unsaved data. It is separate from
        /// GeneralPrint and from each format export string.
        /// </summary>
        public const string PrintExportUnsavedData= "PrintExportUnsavedData";
        public const string CallExternalProgram = "CallExternalProgram";
        public const string ModifyDefaultPrintSettings = "ModifyDefaultPrintSettings";
        public const string ModifyDefaultExportSettings = "ModifyDefaultExportSettings";
        #endregion

        #region View Settings
        /// <summary>
        /// AllowFormulaCustomization, ModifyReportingCustomFormulas and
        /// ModifyDataVaultCustomFormulas are three distinct strings. Formula rights are spread
        /// across groups and share no common prefix.
        /// </summary>
        public const string AllowFormulaCustomization = "AllowFormulaCustomization";
        public const string ModifyReportingCustomFormulas = "ModifyReportingCustomFormulas";
        /// <summary>
        /// CSVExportAuditTrail sits in View Settings rather than in Print and Export. #region
        /// blocks have no effect on compiled values, so the placement changes nothing at runtime.
        /// </summary>
        public const string CSVExportAuditTrail = "CSVExportAuditTrail";
        
        public const string CreateViewSettings = "CreateViewSettings";
        public const string DeleteViewSettings = "DeleteViewSettings";
        public const string ModifyViewSettings = "ModifyViewSettings";
        public const string RenameViewSettings = "RenameViewSettings";
        public const string CopyViewSettings = "CopyViewSettings";
        public const string MoveViewSettings = "MoveViewSettings";
        #endregion

        #region Signatures
        //OperationsUsingDialog
        public const string SubmitResults = "SubmitResults";
        /// <summary>
        /// Each signature step has a matching Undo value. Both sides of every pair are separate
        /// literals that have to be kept in step by hand.
        /// </summary>
        public const string ReviewResults = "ReviewResults";
        public const string ApproveResults = "ApproveResults";        
        public const string UndoSubmittedResults = "UndoSubmittedResults";
        public const string UndoReviewedResults = "UndoReviewedResults";
        public const string UndoApprovedResults = "UndoApprovedResults";
        public const string ModifySignatureRequirements = "ModifySignatureRequirements"; // The user is allowed to access the signature requirement dialog -> also used on the eWorkflow and folder etc.
       #endregion

        #region Import

        public const string ApproveSequenceForAcquisition = "ApproveSequenceForAcquisition";// Approve sequences for acquisition too.
        public const string RemoveSequenceApprovalForAcquisition = "RemoveSequenceApprovalForAcquisition";// Remove Sequence approval for acquisition too.

        /// <summary>
        /// ExportChromeleonData shares its value with ExportCmbx in Print and Export. Both
        /// identifiers produce the same string.
        /// </summary>
        public const string ImportChromeleonData = "ImportChromeleonData";
        public const string ExportChromeleonData = "ExportChromeleonData";
        public const string ImportNonChromeleonData = "ImportNonChromeleonData";
        #endregion

        #region Notification

        public const string ModifySequenceNotificationSettings = "ModifySequenceNotificationSettings";
        #endregion
        #endregion

        #region Server Surveillance

        /// <summary>
        /// These server-wide values follow a Manage prefix for most entries, but BreakLock,
        /// RevokeLock, ModifyGlobalSecuritySettings and PrivilegedActionsOverwriteStandardComment
        /// do not. Grouping by that prefix misses them.
        /// </summary>
        public const string ManageUserDatabase = "ManageUserDatabase";
        public const string ManageLicenses = "ManageLicenses";
        public const string ManageGlobalPolicies = "ManageGlobalPolicies";
        public const string ManageScheduler = "ManageScheduler";
        public const string ManageEWorkflowTags = "ManageEWorkflowTags";
        public const string ManagePrivilegedActions = "ManagePrivilegedActions";
        public const string PrivilegedActionsOverwriteStandardComment = "PrivilegedActionsOverwriteStandardComment";
        public const string ModifyGlobalSecuritySettings = "ModifyGlobalSecuritySettings";
        /// <summary>
        /// BreakLock and RevokeLock are distinct strings with no shared prefix. Neither is the
        /// inverse of the other in this class.
        /// </summary>
        public const string BreakLock = "BreakLock";
        public const string RevokeLock = "RevokeLock";
        public const string ManageMaintenanceWindow = "ManageMaintenanceWindow";
        public const string ManageUpdaterServiceAndRepository = "ManageUpdaterServiceAndRepository";
       
        #endregion

        #region Server Module

        // External PLC Module
        public const string ManageRuleSets = "ManageRuleSets";
        // ProcessAnalyzer Module
        public const string ViewAdminAT = "ViewAdminAT";
        /// <summary>
        /// ViewAdminAT is a leading substring of ViewAdminATLogon, so a prefix test on the first
        /// also matches the logon value.
        /// </summary>
        public const string ViewAdminATLogon = "ViewAdminATLogon";
        /// <summary>
        /// The AdminAT query family mirrors the AT family in the Queries group with Admin inserted.
        /// CreateAdminATQuery and CreateATQuery never compare equal.
        /// </summary>
        public const string CreateAdminATQuery= "CreateAdminATQuery";
        public const string ModifyAdminATQuery = "ModifyAdminATQuery";
        public const string RenameAdminATQuery = "RenameAdminATQuery";
        public const string CopyAdminATQuery = "CopyAdminATQuery";
        public const string MoveAdminATQuery = "MoveAdminATQuery";
        public const string DeleteAdminATQuery = "DeleteAdminATQuery";
        public const string ExecuteAdminATQuery = "ExecuteAdminATQuery";

        /// <summary>
        /// CreateAdminATReport ends in Report, while its AT counterpart is CreateATQueryReport. The
        /// two families do not share exact naming patterns.
        /// </summary>
        public const string CreateAdminATReport = "CreateAdminATReport";

        // Localization Managment
        public const string ManageRegion = "ManageRegion";
        /// <summary>
        /// ManageRegion is a leading substring of ManageRegionAssignment, so only exact equality
        /// keeps them apart.
        /// </summary>
        public const string ManageRegionAssignment = "ManageRegionAssignment";

        // Web UI
        public const string ManageUserInterface = "ManageUserInterface";
        /// <summary>
        /// UseClientUserInterface and ManageUserInterface share only the UserInterface suffix and
        /// are independent values.
        /// </summary>
        public const string UseClientUserInterface = "UseClientUserInterface";
        #endregion

        #region Miscellaneous

        // Process Analyzer Module
        public const string ProcessAnalyzerConfigure = "ProcessAnalyzerConfigure";
        /// <summary>
        /// All five values here start with ProcessAnalyzer. The ProcessAnalyzer module values in
        /// the Server Module region, such as ViewAdminAT, do not, so a prefix test finds these five
        /// only.
        /// </summary>
        public const string ProcessAnalyzerStart = "ProcessAnalyzerStart";
        public const string ProcessAnalyzerStop = "ProcessAnalyzerStop";
        public const string ProcessAnalyzerOpcStart = "ProcessAnalyzerOpcStart";
        public const string ProcessAnalyzerOpcStop = "ProcessAnalyzerOpcStop";
        #endregion
    }
}
