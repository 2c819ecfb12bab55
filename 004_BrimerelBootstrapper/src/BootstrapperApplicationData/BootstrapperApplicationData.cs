/*
 * Maps a bootstrapper application data XML file onto a tree of classes through XmlSerializer.
 * Manifest is the root object, and its properties receive the nested elements. ManifestLoader
 * resolves the file name through GetAbsoluteFilePath, opens it read-only with DTDs prohibited, and
 * deserializes either the whole Manifest or a ManifestPayload. Most attributes are stored as the
 * raw strings from the file. Internal [XmlIgnore] properties turn them into booleans, GUIDs,
 * versions, enum values, formatted text or absolute paths each time they are read. Parse failures
 * in those properties are logged and replaced by a default value rather than thrown. A manifest
 * must therefore be loaded before any of these derived properties are used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;

using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
    /// <summary>
    /// Root object of the deserialized document. Each list property has only a getter, so
    /// XmlSerializer adds items to the list that getter returns. [XmlElement] on a list means the
    /// repeated elements sit directly under the root, with no wrapper element around them.
    /// </summary>
    [XmlRoot("BootstrapperApplicationData", Namespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData", IsNullable = false)]
    public sealed class Manifest
    {
        /// <summary>
        /// These capacities are only starting sizes, and every list grows past them as needed. When
        /// a document contains none of an element, its list stays empty rather than null.
        /// </summary>
        readonly List<ManifestCondition> m_Conditions = new List<ManifestCondition>(64);
        readonly List<ManifestLogFile> m_LogFiles = new List<ManifestLogFile>(64);
        readonly List<ManifestPackage> m_Packages = new List<ManifestPackage>(128);
        readonly List<ManifestPackageExtension> m_PackageExtensions = new List<ManifestPackageExtension>(128);
        readonly List<ManifestExternalPackageReference> m_ExternalPackageReferences = new List<ManifestExternalPackageReference>(16);
        readonly List<ManifestSelectableItem> m_SelectableItems = new List<ManifestSelectableItem>(64);
        readonly List<ManifestSelectionGroup> m_SelectionGroupsCollection = new List<ManifestSelectionGroup>(8);
        readonly List<ManifestOverridableVariable> m_OverridableVariables = new List<ManifestOverridableVariable>(64);
        readonly List<ManifestPrerequisiteSupportPackage> m_PrerequisiteSupportPackages = new List<ManifestPrerequisiteSupportPackage>(4);
        readonly List<ManifestWarning> m_Warnings = new List<ManifestWarning>(64);


        /// <summary>
        /// Properties that hold a single element, such as this one, Mutex and
        /// PrerequisiteInformation, stay null when that element is absent. Callers must check for
        /// null before reading their members.
        /// </summary>
        [XmlElement("WixBundleProperties")]
        public ManifestBundle Bundle { get; set; }
        [XmlElement("BundleConfiguration")]
        public ManifestBundleConfiguration BundleConfiguration { get; set; }
        [XmlElement("WixBalCondition")]
        public List<ManifestCondition> Conditions { get { return m_Conditions; } }
        [XmlElement("ExternalPackageReference")]
        public List<ManifestExternalPackageReference> ExternalPackageReferences { get { return m_ExternalPackageReferences; } }
        [XmlElement("LogFile")]
        public List<ManifestLogFile> LogFiles { get { return m_LogFiles; } }
        [XmlElement("Mutex")]
        public ManifestMutex Mutex { get; set; }
        [XmlElement("WixStdbaOverridableVariable")]
        public List<ManifestOverridableVariable> OverridableVariables { get { return m_OverridableVariables; } }
        [XmlElement("WixPackageProperties")]
        public List<ManifestPackage> Packages { get { return m_Packages; } }
        [XmlElement("PackageExtension")]
        public List<ManifestPackageExtension> PackageExtensions { get { return m_PackageExtensions; } }
        [XmlElement("WixMbaPrereqInformation")]
        public ManifestPrerequisiteInformation PrerequisiteInformation { get; set; }
        [XmlElement("MbaPrerequisiteSupportPackage")]
        public List<ManifestPrerequisiteSupportPackage> PrerequisiteSupportPackages { get { return m_PrerequisiteSupportPackages; } }
        [XmlElement("SelectableItem")]
        public List<ManifestSelectableItem> SelectableItems { get { return m_SelectableItems; } }
        [XmlElement("SelectionGroup")]
        public List<ManifestSelectionGroup> SelectionGroups { get { return m_SelectionGroupsCollection; } }
        [XmlElement("Warning")]
        public List<ManifestWarning> Warnings { get { return m_Warnings; } }
    }

    /// <summary>
    /// Bundle-wide properties read from attributes. Its boolean properties are computed from the
    /// raw strings through the IsYes extension on each read.
    /// </summary>
    public sealed class ManifestBundle
    {
        /// <summary>
        /// Caches the parsed upgrade code after the first read, including the Guid.Empty fallback.
        /// A bad value is therefore parsed and logged only once per object.
        /// </summary>
        private Guid? m_UpgradeCode;


        [XmlAttribute("Compressed")]
        public string RawCompressed { get; set; }
        [XmlIgnore]
        internal bool Compressed { get { return RawCompressed.IsYes(); } }
        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }
        [XmlAttribute("Id")]
        public string Id { get; set; }
        [XmlAttribute("LogPathVariable")]
        public string LogPathVariable { get; set; }
        [XmlAttribute("PerMachine")]
        public string RawPerMachine { get; set; }
        [XmlIgnore]
        internal bool PerMachine { get { return RawPerMachine.IsYes(); } }
        [XmlAttribute("UpgradeCode")]
        public string RawUpgradeCode { get; set; }
        [XmlIgnore]
        internal Guid UpgradeCode
        {
            // Unlike ManifestPackage.UpgradeCode, this getter does not check for a blank value
            // first. A missing attribute passes null to the Guid constructor, which throws; the
            // exception is logged as an error and the result becomes Guid.Empty.
            get
            {
                if (!m_UpgradeCode.HasValue)
                {
                    try { m_UpgradeCode = new Guid(RawUpgradeCode); }
                    catch (Exception ex)
                    {
                        ChromeleonBa.Logger.LogError(String.Format("Error parsing raw upgrade code value from manifest: '{0}'", RawUpgradeCode), ex);
                        m_UpgradeCode = Guid.Empty;
                    }
                }
                // The cast cannot fail, because both the try branch and the catch branch assign
                // m_UpgradeCode before this line.
                return (Guid)m_UpgradeCode;
            }
        }
    }

    /// <summary>
    /// Condition is passed on exactly as written in the file. Only Message goes through the Format
    /// extension, on every read.
    /// </summary>
    public class ManifestCondition
    {
        [XmlAttribute]
        public string Condition { get; set; }

        [XmlAttribute("Message")]
        public string RawMessage { get; set; }
        [XmlIgnore]
        internal string Message { get { return RawMessage.Format(); } }
    }

    /// <summary>
    /// Configuration values for the bundle, all stored raw. None of the derived properties cache
    /// their results, so repeated reads run Format or IsYes again each time.
    /// </summary>
    public sealed class ManifestBundleConfiguration
    {
        [XmlAttribute("AllowRepairOfParentBundle")]
        public string RawAllowRepairOfParentBundle { get; set; }
        [XmlAttribute("AllowRestartOnUninstall")]
        public string RawAllowRestartOnUninstall { get; set; }
        [XmlAttribute("AllowUiRecheckingBlockingErrors")]
        public string RawAllowUiRecheckingBlockingErrors { get; set; }
        [XmlAttribute("BootstrapperApplicationExtensionAssembly")]
        public string RawBootstrapperApplicationExtensionAssembly { get; set; }
        [XmlAttribute("BootstrapperApplicationExtensionTypeName")]
        public string RawBootstrapperApplicationExtensionTypeName { get; set; }
        [XmlAttribute("BundleId")]
        public string BundleId { get; set; }
        [XmlAttribute("BundleMarketingName")]
        public string RawBundleMarketingName { get; set; }
        [XmlAttribute("BundleShortMarketingName")]
        public string RawBundleShortMarketingName { get; set; }
        [XmlAttribute("BundleShortVersionName")]
        public string RawBundleShortVersionName { get; set; }
        [XmlAttribute("BundleVersionName")]
        public string RawBundleVersionName { get; set; }
        [XmlAttribute("ConfigurationAssembly")]
        public string RawConfigurationAssembly { get; set; }
        [XmlAttribute("ConfigurationTypeName")]
        public string RawConfigurationTypeName { get; set; }
        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }
        [XmlAttribute("InstallationGuideFile")]
        public string RawInstallationGuideFile { get; set; }
        [XmlAttribute("InstallationQualificationAssembly")]
        public string RawInstallationQualificationAssembly { get; set; }
        [XmlAttribute("InstallationQualificationTypeName")]
        public string RawInstallationQualificationTypeName { get; set; }
        [XmlAttribute("LicenseTermsFile")]
        public string RawLicenseTermsFile { get; set; }
        [XmlAttribute("RunConfigurationOnUninstall")]
        public string RawRunConfigurationOnUninstall { get; set; }
        [XmlAttribute("RunConfigurationSilent")]
        public string RawRunConfigurationSilent { get; set; }
        [XmlAttribute("RunInstallationQualificationOnUninstall")]
        public string RawRunInstallationQualificationOnUninstall { get; set; }
        [XmlAttribute("SuppressUiIgnoreBlockingErrors")]
        public string RawSuppressUiIgnoreBlockingErrors { get; set; }
        [XmlIgnore]
        internal string BootstrapperApplicationExtensionAssembly
        {
            get
            {
                // The path is formatted first. A null or whitespace result yields string.Empty
                // instead of being resolved, so callers can test for an empty string to skip
                // loading an extension.
                string bootstrapperApplicationExtensionAssemblyFilePath = RawBootstrapperApplicationExtensionAssembly.Format();
                if (!string.IsNullOrWhiteSpace(bootstrapperApplicationExtensionAssemblyFilePath))
                    return ChromeleonBa.Burn.GetAbsoluteFilePath(bootstrapperApplicationExtensionAssemblyFilePath);
                return string.Empty;
            }
        }
        [XmlIgnore]
        internal string BootstrapperApplicationExtensionTypeName { get { return RawBootstrapperApplicationExtensionTypeName.Format(); } }
        /// <summary>
        /// This property and the three name and version properties below return the raw text
        /// unformatted, unlike the properties that use Format. Null or whitespace-only text becomes
        /// string.Empty, so "  " is returned as "".
        /// </summary>
        [XmlIgnore]
        internal string BundleMarketingName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(RawBundleMarketingName))
                    return RawBundleMarketingName;
                return string.Empty;
            }
        }
        [XmlIgnore]
        internal string BundleShortMarketingName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(RawBundleShortMarketingName))
                    return RawBundleShortMarketingName;
                return string.Empty;
            }
        }
        [XmlIgnore]
        internal string BundleShortVersionName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(RawBundleShortVersionName))
                    return RawBundleShortVersionName;
                return string.Empty;
            }
        }
        [XmlIgnore]
        internal string BundleVersionName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(RawBundleVersionName))
                    return RawBundleVersionName;
                return string.Empty;
            }
        }
        [XmlIgnore]
        internal string ConfigurationAssembly { get { return RawConfigurationAssembly.Format(); } }
        [XmlIgnore]
        internal string ConfigurationTypeName { get { return RawConfigurationTypeName.Format(); } }
        /// <summary>
        /// Unlike BootstrapperApplicationExtensionAssembly, this property and LicenseTermsFile
        /// resolve the formatted value through GetAbsoluteFilePath with no check for a blank value.
        /// </summary>
        [XmlIgnore]
        internal string InstallationGuideFile { get { return ChromeleonBa.Burn.GetAbsoluteFilePath(RawInstallationGuideFile.Format()); } }
        [XmlIgnore]
        internal bool IsUiBlockingErrorsIgnoringSuppressed { get { return RawSuppressUiIgnoreBlockingErrors.IsYes(); } }
        [XmlIgnore]
        internal bool IsUiBlockingErrorsRecheckingAllowed { get { return RawAllowUiRecheckingBlockingErrors.IsYes(); } }
        [XmlIgnore]
        internal string InstallationQualificationAssembly { get { return RawInstallationQualificationAssembly.Format(); } }
        [XmlIgnore]
        internal string InstallationQualificationTypeName { get { return RawInstallationQualificationTypeName.Format(); } }
        [XmlIgnore]
        internal bool IsRepairOfParentBundleAllowed { get { return RawAllowRepairOfParentBundle.IsYes(); } }
        [XmlIgnore]
        internal bool IsRestartAllowedOnUninstall { get { return RawAllowRestartOnUninstall.IsYes(); } }
        [XmlIgnore]
        internal string LicenseTermsFile { get { return ChromeleonBa.Burn.GetAbsoluteFilePath(RawLicenseTermsFile.Format()); } }
        /// <summary>
        /// True only when the flag is set and both the assembly and the type name are non-blank
        /// after formatting. For example, RunConfigurationOnUninstall="yes" with no
        /// ConfigurationTypeName gives false.
        /// </summary>
        [XmlIgnore]
        internal bool RunConfigurationOnUninstall { get { return RawRunConfigurationOnUninstall.IsYes() && !string.IsNullOrWhiteSpace(ConfigurationAssembly) && !string.IsNullOrWhiteSpace(ConfigurationTypeName); } }
        /// <summary>
        /// Depends only on the flag, with no check of the configuration assembly or type. Unlike
        /// most derived properties it is public.
        /// </summary>
        [XmlIgnore]
        public bool RunConfigurationSilent { get { return RawRunConfigurationSilent.IsYes(); } }
        /// <summary>
        /// Follows the same rule as RunConfigurationOnUninstall: the flag must be set and both the
        /// qualification assembly and the type name must be non-blank after formatting.
        /// </summary>
        [XmlIgnore]
        public bool RunInstallationQualificationOnUninstall { get { return RawRunInstallationQualificationOnUninstall.IsYes() && !string.IsNullOrWhiteSpace(InstallationQualificationAssembly) && !string.IsNullOrWhiteSpace(InstallationQualificationTypeName); } }

    }

    static class ManifestLoader
    {
        /// <summary>
        /// The two listed element names are ones this loader expects and skips without logging. Any
        /// other unknown element or attribute is logged as a warning with its line number, and
        /// deserialization continues. A missing file is not caught here: FileMode.Open throws and
        /// the exception reaches the caller. FileShare.ReadWrite lets the file be opened even while
        /// another handle has it open for writing.
        /// </summary>
        internal static Manifest LoadManifest(string fileName = "BootstrapperApplicationData.xml")
        {
            var handler = new ManifestLoaderEventHandler
            {
                IgnoredElements = new[]
                {
                    "WixPayloadProperties",
                    "WixPackageFeatureInfo",
                }
            };

            var manifestSerializer = new XmlSerializer(typeof(Manifest));
            // The handlers must be attached before Deserialize is called, because the serializer
            // raises these events while it reads.
            manifestSerializer.UnknownAttribute += handler.OnUnknownAttribute;
            manifestSerializer.UnknownElement += handler.OnUnknownElement;
            using (var stream = new FileStream(ChromeleonBa.Burn.GetAbsoluteFilePath(fileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 65535))
            using (var reader = XmlReader.Create(stream, CreateSafeReaderSettings()))
                return (Manifest)manifestSerializer.Deserialize(reader);
        }

        /// <summary>
        /// Reads the same file into the payload type. Only the unknown-attribute handler is
        /// attached, so unknown elements are skipped without any log entry. No buffer size is given
        /// here, so the FileStream uses its default buffer size.
        /// </summary>
        internal static ManifestPayload LoadPayloads(string fileName = "BootstrapperApplicationData.xml")
        {
            var handler = new ManifestLoaderEventHandler();

            var manifestSerializer = new XmlSerializer(typeof(ManifestPayload));
            manifestSerializer.UnknownAttribute += handler.OnUnknownAttribute;
            using (var stream = new FileStream(ChromeleonBa.Burn.GetAbsoluteFilePath(fileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = XmlReader.Create(stream, CreateSafeReaderSettings()))
                return (ManifestPayload)manifestSerializer.Deserialize(reader);
        }

        #region INTERNALS
        /// <summary>
        /// With DtdProcessing.Prohibit, a document that contains a DOCTYPE makes the reader throw
        /// an XmlException. The null resolver stops the reader from fetching any external resource.
        /// </summary>
        private static XmlReaderSettings CreateSafeReaderSettings()
        {
            return new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
        }

        /// <summary>
        /// Logs the serializer's unknown-node events. The filter applies only to elements, not to
        /// attributes.
        /// </summary>
        private class ManifestLoaderEventHandler
        {
            private string[] m_IgnoreElements;

            internal string[] IgnoredElements
            {
                // Lazily creates an empty array so that Contains never receives null. The setter
                // ignores null and keeps the previous list.
                get { return m_IgnoreElements ?? (m_IgnoreElements = new string[] { }); }
                set { if (value != null) m_IgnoreElements = value; }
            }

            internal void OnUnknownAttribute(object sender, XmlAttributeEventArgs eventArgs)
            {
                ChromeleonBa.Logger.LogWarning(String.Format("[Manifest] Unknown attribute: {0}, Line {1}", eventArgs.Attr.LocalName, eventArgs.LineNumber));
            }

            internal void OnUnknownElement(object sender, XmlElementEventArgs eventArgs)
            {
                // Compares Element.Name, the qualified name including any prefix, by exact
                // case-sensitive string equality. A prefixed or differently cased name is
                // therefore still logged.
                if (!IgnoredElements.Contains(eventArgs.Element.Name))
                    ChromeleonBa.Logger.LogWarning(String.Format("[Manifest] Unknown element: {0}, Line {1}", eventArgs.Element.Name, eventArgs.LineNumber));
            }
        }
        #endregion
    }

    /// <summary>
    /// Log file locations, kept as raw strings. FileNameRegex stays as text and is not compiled or
    /// checked for valid syntax here.
    /// </summary>
    public sealed class ManifestLogFile
    {
        [XmlAttribute]
        public string PackageId { get; set; }
        [XmlAttribute]
        public string Folder { get; set; }
        [XmlAttribute]
        public string FileNameRegex { get; set; }
    }

    public sealed class ManifestMutex
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    public sealed class ManifestOverridableVariable
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    /// <summary>
    /// Properties of one package read from attributes. Each derived property recomputes its value
    /// on every read, and parse failures are logged again each time.
    /// </summary>
    public sealed class ManifestPackage
    {
        [XmlAttribute("Cache")]
        public string RawCache { get; set; }
        [XmlAttribute("Compressed")]
        public string RawCompressed { get; set; }
        [XmlAttribute("Description")]
        public string RawDescription { get; set; }
        [XmlAttribute("DisplayInternalUI")]
        public string RawDisplayInternalUi { get; set; }
        [XmlAttribute("DisplayName")]
        public string RawDisplayName { get; set; }
        /// <summary>
        /// The size properties are parsed by XmlSerializer itself. A missing attribute leaves the
        /// value at 0. Non-numeric or negative text makes Deserialize throw, instead of falling
        /// back to a default the way the string-backed properties do.
        /// </summary>
        [XmlAttribute("DownloadSize")]
        public ulong DownloadSize { get; set; }
        [XmlAttribute("InstallCondition")]
        public string RawInstallCondition { get; set; }
        [XmlAttribute("InstalledSize")]
        public ulong InstalledSize { get; set; }
        [XmlAttribute("LogPathVariable")]
        public string LogPathVariable { get; set; }
        [XmlAttribute("Package")]
        public string Package { get; set; }
        [XmlAttribute("PackageSize")]
        public ulong PackageSize { get; set; }
        [XmlAttribute("PackageType")]
        public string RawPackageType { get; set; }
        [XmlAttribute("Permanent")]
        public string RawPermanent { get; set; }
        [XmlAttribute("ProductCode")]
        public string RawProductCode { get; set; }
        [XmlAttribute("RollbackLogPathVariable")]
        public string RollbackLogPathVariable { get; set; }
        [XmlAttribute("UpgradeCode")]
        public string RawUpgradeCode { get; set; }
        [XmlAttribute("Version")]
        public string RawVersion { get; set; }
        [XmlAttribute("Vital")]
        public string RawVital { get; set; }
        [XmlIgnore]
        internal bool Cache { get { return RawCache.IsYes(); } }
        [XmlIgnore]
        internal bool Compressed { get { return RawCompressed.IsYes(); } }
        [XmlIgnore]
        internal bool DisplayInternalUi { get { return RawDisplayInternalUi.IsYes(); } }
        [XmlIgnore]
        internal string Description { get { return RawDescription.Format(); } }
        [XmlIgnore]
        internal string DisplayName { get { return RawDisplayName.Format(); } }
        /// <summary>
        /// Cache reflects only IsYes, while IsCached is also true when the raw value matches
        /// "always". Callers that need both rules combined should use IsCached.
        /// </summary>
        [XmlIgnore]
        internal bool IsAlwaysCached { get { return RawCache.IsMatch("always"); } }
        [XmlIgnore]
        internal bool IsCached { get { return RawCache.IsYes() || IsAlwaysCached; } }
        [XmlIgnore]
        internal string InstallCondition
        {
            get
            {
                // Returns the raw condition text, not passed through Format. Null or
                // whitespace-only text becomes string.Empty.
                if (!string.IsNullOrWhiteSpace(RawInstallCondition))
                    return RawInstallCondition;
                return string.Empty;
            }
        }
        [XmlIgnore]
        internal PackageType PackageType
        {
            get
            {
                // Enum.Parse is case-sensitive. A null raw value throws ArgumentNullException,
                // which is caught and logged, and the property returns PackageType.Unknown.
                try { return (PackageType)Enum.Parse(typeof(PackageType), RawPackageType); }
                catch (Exception ex)
                {
                    ChromeleonBa.Logger.LogError(String.Format("{0}: Error parsing package type from manifest", RawPackageType), ex);
                    return PackageType.Unknown;
                }
            }
        }
        [XmlIgnore]
        internal bool Permanent { get { return RawPermanent.IsYes(); } }
        [XmlIgnore]
        internal Guid ProductCode
        {
            get
            {
                // A blank value returns Guid.Empty without logging. Only text that is present but
                // malformed is logged as an error before falling back to Guid.Empty.
                try { return string.IsNullOrWhiteSpace(RawProductCode) ? Guid.Empty : new Guid(RawProductCode); }
                catch (Exception ex)
                {
                    ChromeleonBa.Logger.LogError(String.Format("{0}: Error parsing raw product code value from manifest", RawProductCode), ex);
                    return Guid.Empty;
                }
            }
        }
        [XmlIgnore]
        internal Guid UpgradeCode
        {
            get
            {
                try { return string.IsNullOrWhiteSpace(RawUpgradeCode) ? Guid.Empty : new Guid(RawUpgradeCode); }
                catch (Exception ex)
                {
                    ChromeleonBa.Logger.LogError(String.Format("{0}: Error parsing raw upgrade code value from manifest", RawUpgradeCode), ex);
                    return Guid.Empty;
                }
            }
        }
        [XmlIgnore]
        internal Version Version
        {
            get
            {
                // A blank value gives new Version(), which is 0.0. For example, "1.2" parses with
                // Build and Revision both set to -1. A single component such as "1" makes the
                // constructor throw ArgumentException, so it is logged and 0.0 is returned.
                try { return string.IsNullOrWhiteSpace(RawVersion) ? new Version() : new Version(RawVersion); }
                catch (Exception ex)
                {
                    ChromeleonBa.Logger.LogError(String.Format("{0}: Error parsing raw version value from manifest", RawVersion), ex);
                    return new Version();
                }
            }
        }
        /// <summary>
        /// Computed from the raw Vital string through IsYes on every read, like the other boolean
        /// properties.
        /// </summary>
        [XmlIgnore]
        internal bool IsVital { get { return RawVital.IsYes(); } }
    }
}
