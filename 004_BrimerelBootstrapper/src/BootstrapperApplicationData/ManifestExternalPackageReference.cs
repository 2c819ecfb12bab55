using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Xml.Serialization;
using Brimerel.Bootstrapper.Utilities;
using static ChromeleonBa;

namespace Brimerel.Bootstrapper.BootstrapperApplicationData
{
    /// <summary>
    /// In the same way that an external package is passed through to the bootstrapper and referenced in the setup chain, a package is also requested
    /// by the manifest, and can also be filtered by a condition if for example, its only needed in one installation or another.
    /// If the package needs to be conditioned against another package, that external reference must add a filter itself, because a package would not be passed 
    /// to Chromeleon otherwise
    /// </summary>
    public class ManifestExternalPackageReference
    {
        [XmlAttribute]
        public string PackageId { get; set; }

        [XmlAttribute]
        public string Condition { get; set; }

        [XmlAttribute(AttributeName = "DisplayName")]
        public string RawDisplayName { get; set; }

        /// <summary>
        /// Kept as a raw string so a bad value is logged here instead of failing deserialization of
        /// the whole manifest.
        /// </summary>
        [XmlAttribute(AttributeName = "Status")]
        public string RawStatus { get; set; }

        [XmlIgnore]
        internal string DisplayName
        {
            get
            {
                // Missing, empty or whitespace-only names all come back as an empty string, so
                // callers never see null.
                if (!string.IsNullOrWhiteSpace(RawDisplayName))
                {
                    return RawDisplayName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        [XmlIgnore]
        internal bool IsApplicable => Condition.ConditionIsTrue();

        [XmlIgnore]
        internal PackageState Status
        {
            // Parsed again on every read, so a bad value is logged each time Status is read.
            get
            {
                try
                {
                    // Matching ignores case, so "present" and "Present" give the same state. A
                    // missing attribute leaves RawStatus null, which also throws here and so also
                    // ends up as Unknown.
                    return (PackageState)Enum.Parse(typeof(PackageState), RawStatus, true);
                }
                catch (Exception e)
                {
                    Logger.LogError($"{RawStatus}: Error parsing package status from manifest", e);
                    return PackageState.Unknown;
                }
            }
        }
    }
}
