// Stand-in for what Burn and Windows Installer keep on the machine: the registered bundles
// (with their persisted variables) and the installed packages with the bundles that depend on
// them, in one plain XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BurnEngine
{
    internal sealed class InstalledBundle
    {
        internal string Id;
        internal Version Version;
        internal string Tag;
        internal bool PerMachine;
    }

    internal sealed class State
    {
        private XDocument m_Document;

        internal string Path { get; }

        internal State(string path)
        {
            Path = path;
            m_Document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("BurnEngineState"));
        }

        private XElement Root { get { return m_Document.Root; } }

        /// <summary>
        /// Every change here is written straight into one XML file, unlike Burn, which keeps a
        /// bundle's registration in the registry's uninstall entries.
        /// </summary>
        internal void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            m_Document.Save(Path);
        }

        /// <summary>A copy to go back to when an apply is rolled back.</summary>
        internal XDocument Snapshot() { return new XDocument(m_Document); }

        internal void Restore(XDocument snapshot) { m_Document = new XDocument(snapshot); Save(); }

        private XElement BundleElement(string id)
        {
            return Root.Elements("Bundle").FirstOrDefault(item => SameId((string)item.Attribute("Id"), id));
        }

        private XElement PackageElement(string id)
        {
            return Root.Elements("Package").FirstOrDefault(item => (string)item.Attribute("Id") == id);
        }

        internal static bool SameId(string a, string b)
        {
            return Guid.TryParse(a, out var ga) && Guid.TryParse(b, out var gb) ? ga == gb : string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        internal bool IsRegistered(string bundleId) { return BundleElement(bundleId) != null; }

        internal IEnumerable<InstalledBundle> BundlesWithUpgradeCode(string upgradeCode)
        {
            return Root.Elements("Bundle")
                .Where(item => SameId((string)item.Attribute("UpgradeCode"), upgradeCode))
                .Select(item => new InstalledBundle
                {
                    Id = (string)item.Attribute("Id"),
                    Version = Burn.ParseVersionOrZero((string)item.Attribute("Version")),
                    Tag = (string)item.Attribute("Tag") ?? string.Empty,
                    PerMachine = Bundle.IsYes((string)item.Attribute("PerMachine")),
                }).ToList();
        }

        internal void Register(Bundle bundle)
        {
            var element = BundleElement(bundle.Id);
            if (element == null) Root.Add(element = new XElement("Bundle", new XAttribute("Id", bundle.Id)));
            element.SetAttributeValue("UpgradeCode", bundle.UpgradeCode);
            element.SetAttributeValue("Version", bundle.Version.ToString());
            element.SetAttributeValue("Tag", bundle.Tag);
            element.SetAttributeValue("DisplayName", bundle.DisplayName);
            element.SetAttributeValue("PerMachine", bundle.PerMachine ? "yes" : "no");
            element.SetAttributeValue("Folder", bundle.Folder);
            Save();
        }

        /// <summary>
        /// Removes the bundle's registration and its dependency on every package; a package that no
        /// bundle depends on any more goes too, unless it is one to keep (a permanent one).
        /// </summary>
        internal void Unregister(string bundleId, ICollection<string> keep)
        {
            BundleElement(bundleId)?.Remove();
            foreach (var package in Root.Elements("Package").ToList())
                RemoveDependent(package, bundleId, !keep.Contains((string)package.Attribute("Id")));
            Save();
        }

        internal IDictionary<string, string> PersistedVariables(string bundleId)
        {
            var element = BundleElement(bundleId);
            return element == null ? new Dictionary<string, string>() : element.Elements("Variable").ToDictionary(item => (string)item.Attribute("Id"), item => (string)item.Attribute("Value"));
        }

        internal void SavePersistedVariables(string bundleId, IEnumerable<KeyValuePair<string, string>> variables)
        {
            var element = BundleElement(bundleId);
            if (element == null) return;
            element.Elements("Variable").Remove();
            foreach (var variable in variables)
                element.Add(new XElement("Variable", new XAttribute("Id", variable.Key), new XAttribute("Value", variable.Value ?? string.Empty)));
            Save();
        }

        /// <summary>Present when the same version is installed, Obsolete when a newer one is, else Absent.</summary>
        internal PackageStateValue DetectPackage(string id, Version version)
        {
            var element = PackageElement(id);
            if (element == null) return PackageStateValue.Absent;
            int order = Burn.ParseVersionOrZero((string)element.Attribute("Version")).CompareTo(version);
            return order == 0 ? PackageStateValue.Present : order > 0 ? PackageStateValue.Obsolete : PackageStateValue.Absent;
        }

        internal IEnumerable<string> Dependents(string packageId)
        {
            var element = PackageElement(packageId);
            return element == null ? Enumerable.Empty<string>() : ((string)element.Attribute("Dependents") ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal void InstallPackage(string packageId, Version version, string bundleId)
        {
            var element = PackageElement(packageId);
            if (element == null) Root.Add(element = new XElement("Package", new XAttribute("Id", packageId)));
            element.SetAttributeValue("Version", version.ToString());
            element.SetAttributeValue("Installed", DateTime.Now.ToString("s"));
            AddDependent(packageId, bundleId);
        }

        internal void AddDependent(string packageId, string bundleId)
        {
            var element = PackageElement(packageId);
            if (element == null) return;
            var dependents = Dependents(packageId).ToList();
            if (!dependents.Any(item => SameId(item, bundleId))) dependents.Add(bundleId);
            element.SetAttributeValue("Dependents", string.Join(";", dependents));
            Save();
        }

        internal void UninstallPackage(string packageId)
        {
            PackageElement(packageId)?.Remove();
            Save();
        }

        private void RemoveDependent(XElement package, string bundleId, bool removeOrphan)
        {
            var dependents = ((string)package.Attribute("Dependents") ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(item => !SameId(item, bundleId)).ToList();
            if (dependents.Count == 0 && removeOrphan) package.Remove();
            else package.SetAttributeValue("Dependents", string.Join(";", dependents));
        }
    }

    internal enum PackageStateValue { Absent, Present, Obsolete }
}
