// Stand-in for the Burn engine's view of a bundle: the bundle folder's
// BootstrapperApplicationData.xml (bundle and packages) and BurnManifest.xml (version, tag and
// the bundle's variables, the part of a bundle that Burn keeps for itself).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BurnEngine
{
    internal sealed class BundlePackage
    {
        internal string Id;
        internal Version Version;
        internal string InstallCondition;
        internal bool Permanent;
        internal long Size;
    }

    internal sealed class BundleVariable
    {
        internal string Id;
        internal string Value;
        internal string Type;
        internal bool Persisted;
    }

    internal sealed class Bundle
    {
        private static readonly XNamespace s_Data = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        internal string Folder;
        internal string Id;
        internal string UpgradeCode;
        internal string DisplayName;
        internal bool PerMachine;
        internal string LogPathVariable;
        internal Version Version;
        internal string Tag;
        internal readonly List<BundlePackage> Packages = new List<BundlePackage>();
        internal readonly List<BundleVariable> Variables = new List<BundleVariable>();

        internal static Bundle Load(string folder)
        {
            var data = XDocument.Load(Path.Combine(folder, "BootstrapperApplicationData.xml")).Root;
            var properties = data.Element(s_Data + "WixBundleProperties") ?? throw new InvalidDataException("BootstrapperApplicationData.xml has no WixBundleProperties");
            var bundle = new Bundle
            {
                Folder = folder,
                Id = (string)properties.Attribute("Id"),
                UpgradeCode = (string)properties.Attribute("UpgradeCode"),
                DisplayName = (string)properties.Attribute("DisplayName"),
                PerMachine = IsYes((string)properties.Attribute("PerMachine")),
                LogPathVariable = (string)properties.Attribute("LogPathVariable"),
            };
            foreach (var package in data.Elements(s_Data + "WixPackageProperties"))
            {
                bundle.Packages.Add(new BundlePackage
                {
                    Id = (string)package.Attribute("Package"),
                    Version = Burn.ParseVersionOrZero((string)package.Attribute("Version")),
                    InstallCondition = (string)package.Attribute("InstallCondition"),
                    Permanent = IsYes((string)package.Attribute("Permanent")),
                    Size = (long?)package.Attribute("InstalledSize") ?? 0,
                });
            }
            string manifestPath = Path.Combine(folder, "BurnManifest.xml");
            var manifest = File.Exists(manifestPath) ? XDocument.Load(manifestPath).Root : new XElement("BurnManifest");
            bundle.Version = Burn.ParseVersionOrZero((string)manifest.Attribute("Version"));
            bundle.Tag = (string)manifest.Attribute("Tag") ?? string.Empty;
            foreach (var variable in manifest.Elements("Variable"))
            {
                bundle.Variables.Add(new BundleVariable
                {
                    Id = (string)variable.Attribute("Id"),
                    Value = (string)variable.Attribute("Value"),
                    Type = (string)variable.Attribute("Type") ?? "string",
                    Persisted = IsYes((string)variable.Attribute("Persisted")),
                });
            }
            return bundle;
        }

        internal static bool IsYes(string value)
        {
            return "yes".Equals(value, StringComparison.OrdinalIgnoreCase) || "true".Equals(value, StringComparison.OrdinalIgnoreCase) || value == "1";
        }
    }
}
