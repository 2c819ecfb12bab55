// Stand-in for the installation-qualification plug-in: checks each package of the bundle (read
// from the bundle folder it was loaded from) against the installed packages in the Burn engine
// stand-in's state file and writes its report next to that file.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BurnEngine.PlugIns
{
    public sealed class InstallationQualification : PostInstallStep
    {
        private static readonly XNamespace s_Data = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        public event ProgressChangedEventHandler Progress;

        public string CurrentTask { get; private set; }
        public int NumberOfErrors { get; private set; }
        public int NumberOfWarnings { get; private set; }
        public Uri ReportUrl { get; private set; }
        public bool CanCancel { get; private set; } = true;

        protected override string RunCore()
        {
            string bundleFolder = Path.GetDirectoryName(typeof(InstallationQualification).Assembly.Location);
            var packages = XDocument.Load(Path.Combine(bundleFolder, "BootstrapperApplicationData.xml")).Root.Elements(s_Data + "WixPackageProperties").ToList();
            var installed = File.Exists(StateFile) ? XDocument.Load(StateFile).Root.Elements("Package").ToList() : new System.Collections.Generic.List<XElement>();
            var report = new XElement("InstallationQualification", new XAttribute("Date", DateTime.Now.ToString("s")));
            for (int i = 0; i < packages.Count; i++)
            {
                if (IsCanceled) return "Canceled";
                string id = (string)packages[i].Attribute("Package"), version = (string)packages[i].Attribute("Version");
                CurrentTask = "Checking " + id;
                Notify("CurrentTask");
                var package = installed.FirstOrDefault(item => (string)item.Attribute("Id") == id);
                string result;
                if (package == null)
                {
                    // A package the run left off the machine is worth a look but is no failure.
                    result = "NotInstalled";
                    NumberOfWarnings++;
                    Notify("NumberOfWarnings");
                }
                else if ((string)package.Attribute("Version") != version)
                {
                    result = "WrongVersion";
                    NumberOfErrors++;
                    Notify("NumberOfErrors");
                }
                else result = "Installed";
                report.Add(new XElement("Package", new XAttribute("Id", id), new XAttribute("Version", version ?? string.Empty), new XAttribute("Result", result)));
                Progress?.Invoke(this, new ProgressChangedEventArgs((i + 1) * 100 / packages.Count, null));
            }
            report.Add(new XAttribute("Errors", NumberOfErrors), new XAttribute("Warnings", NumberOfWarnings));
            string reportPath = Path.Combine(OutputFolder, "InstallationQualificationReport.xml");
            report.Save(reportPath);
            ReportUrl = new Uri(reportPath);
            Notify("ReportUrl");
            CanCancel = false;
            Notify("CanCancel");
            return NumberOfErrors > 0 ? "Error" : "Success";
        }
    }
}
