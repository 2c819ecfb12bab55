// Stand-in for the configuration plug-in: applies the configuration tasks it is given
// ("Name=Value,Name=Value") by writing them into the machine's configuration file next to the
// Burn engine stand-in's state file, and logs what it did.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BurnEngine.PlugIns
{
    public sealed class Configuration : PostInstallStep
    {
        private readonly string m_Display;
        private readonly string m_Tasks;

        public Configuration(string display, string tasks)
        {
            m_Display = display;
            m_Tasks = tasks;
            LogFileUri = new Uri(Path.Combine(OutputFolder, "Configuration.log"));
        }

        public Uri LogFileUri { get; }

        /// <summary>A screen to host in the interactive setup; the stand-in has none.</summary>
        public object UiElement { get { return null; } }

        protected override string RunCore()
        {
            string configurationPath = Path.Combine(OutputFolder, "Configuration.xml");
            var document = File.Exists(configurationPath) ? XDocument.Load(configurationPath) : new XDocument(new XElement("Configuration"));
            using (var log = File.AppendText(LogFileUri.LocalPath))
            {
                log.WriteLine($"[{DateTime.Now:s}] Configuration, display: {m_Display}, tasks: {m_Tasks ?? "(none)"}");
                foreach (string task in (m_Tasks ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (IsCanceled) return "Canceled";
                    var parts = task.Split(new[] { '=' }, 2);
                    if (parts.Length != 2 || parts[0].Trim().Length == 0)
                    {
                        AddError("Invalid configuration task: " + task);
                        log.WriteLine("  invalid task: " + task);
                        continue;
                    }
                    string name = parts[0].Trim();
                    var element = document.Root.Elements("Task").FirstOrDefault(item => (string)item.Attribute("Name") == name);
                    if (element == null) document.Root.Add(element = new XElement("Task", new XAttribute("Name", name)));
                    element.SetAttributeValue("Value", parts[1]);
                    element.SetAttributeValue("Applied", DateTime.Now.ToString("s"));
                    log.WriteLine($"  applied {name} = {parts[1]}");
                }
            }
            document.Save(configurationPath);
            return ErrorMessages.Any() ? "Error" : "Success";
        }
    }
}
