using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.BootstrapperApplicationData;
using Brimerel.Bootstrapper.Models;
using Brimerel.Bootstrapper.Properties;
using Brimerel.Bootstrapper.Utilities;


namespace Brimerel.Bootstrapper.CommandLineParsing
{
    /// <summary>
    /// Root of the XML response file. XmlSerializer fills the get-only lists by calling Add on
    /// them, so they need no setters.
    /// </summary>
    public sealed class ResponseFile
    {
        /// <summary>
        /// Checks the response file for valid content and, whether the application is in a consistent state after being affected by the response file.
        /// </summary>
        internal void CheckAndApply(CommandLine commandLine)
        {
            // Cleared first, so Errors reflects only the current call.
            Errors.Clear();

            // Each property is checked on its own. A failure is collected in Errors and the loop
            // continues, so one bad entry does not block the rest.
            foreach (Property property in Properties)
            {
                try
                {
                    // Only variables the Burn manifest lists as overridable may be set.
                    if (!ChromeleonBa.Burn.Manifest.OverridableVariables.Any((variable) => variable.Name.IsMatch(property.Name)))
                    {
                        ChromeleonBa.Logger.LogWarning(string.Format("[ResponseFile] Attempt to override variable '{0}', but variable is not overridable", property.Name));

                        throw new ArgumentException(LocalizationHelper.FormatLocalized(Resources.ErrorOverridingReadOnlyProperty, property.Name));
                    }

                    ChromeleonBa.Logger.Log(LogLevel.Standard, string.Format("[ResponseFile] Setting {0}: {1}", property.Name, property.Value));

                    ChromeleonBa.Burn.Variables.Override(property.Name, property.Value);
                }
                catch (Exception exception)
                {
                    Errors.Add(exception);
                }
            }

            // File tasks are merged into the command-line set rather than replacing it.
            foreach (ConfigurationTask configurationTask in ConfigurationTasks)
            {
                commandLine.ConfigurationTasks.Add(configurationTask);
            }

            // Note: We have to consider the command line not entirely equivalent to our internal variables.
            // Only the presence of the command line task indicates an explicit choice so far. However if the response file only adjusts
            // individual tasks, the implication created by the command line would be wrong; the internal variables would be directly
            // affected by the response file.
            ChromeleonBa.Burn.Variables.SetString("BaPostInstallationTasks", commandLine.ConfigurationTasks.ToString());

            // Components are validated after tasks. The name must equal a selectable item's short
            // name and the state must be Absent or Present; failures go to Errors.
            foreach (Component component in Components)
            {
                try
                {
                    // Note: Checking whether is present is not necessary but helpful. Burn does this implicitly and throws an exception.
                    if (string.IsNullOrEmpty(component.Name) || !ChromeleonBa.Burn.SelectableItems.Any((item) => item.ShortName.IsMatch(component.Name)))
                    {
                        ChromeleonBa.Logger.LogError(string.Format("[ResponseFile] Invalid component: {0}", component.Name));

                        throw new ArgumentException(LocalizationHelper.FormatLocalized(Resources.InvalidComponentNameInResponseFile, component.Name));
                    }
                    else if ((component.RequestState != RequestState.Absent)
                        && (component.RequestState != RequestState.Present))
                    {
                        ChromeleonBa.Logger.LogError(string.Format("[ResponseFile] {0}: Invalid request state: {1}'", component.RequestState, component.Name));

                        throw new ArgumentException(LocalizationHelper.FormatLocalized(Resources.ResponseFileInvalidRequestState, component.RequestState, component.Name));
                    }
                }
                catch (Exception exception)
                {
                    Errors.Add(exception);
                }
            }
        }

        /// <summary>
        /// Loads a response file from given path.
        /// </summary>
        /// <param name="path">The path to the response file.</param>
        /// <returns>The loaded response file.</returns>
        /// <exception cref="XmlException">Unexpected Xml element coul not be mapped.</exception>
        internal static ResponseFile Load(string path)
        {
            // Every load failure is logged and then rethrown unchanged.
            try
            {
                ChromeleonBa.Logger.Log(LogLevel.Standard, string.Format("[ResponseFile] Loading: {0}", path));

                XmlSerializer serializer = new XmlSerializer(typeof(ResponseFile)); // internally cached

                // Any node the serializer cannot map aborts deserialization, so a misspelt
                // attribute fails the load instead of being silently ignored.
                serializer.UnknownNode += OnUnknownNode;

                // FileShare.ReadWrite lets the file open even while another process holds it for
                // writing.
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 65535))
                {
                    return (ResponseFile)serializer.Deserialize(fileStream);
                }
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError(string.Format("[ResponseFile] Error loading: {0}", path), exception);

                throw;
            }
        }


        /// <summary>
        /// Throws for every unmapped node. The message names the attribute or element, or for text
        /// nodes the text itself.
        /// </summary>
        private static void OnUnknownNode(object sender, XmlNodeEventArgs xmlNodeEventArgs)
        {
            string exceptionMessage;

            switch (xmlNodeEventArgs.NodeType)
            {
            case XmlNodeType.Attribute:
                exceptionMessage = LocalizationHelper.FormatLocalized(Resources.ResponseFileUnexpectedAttribute, xmlNodeEventArgs.LocalName);

                break;

            case XmlNodeType.Element:
                exceptionMessage = LocalizationHelper.FormatLocalized(Resources.ResponseFileUnexpectedElement, xmlNodeEventArgs.LocalName);

                break;

            case XmlNodeType.Text:
                exceptionMessage = LocalizationHelper.FormatLocalized(Resources.ResponseFileUnexpectedText, xmlNodeEventArgs.Text);

                break;

            default:
                exceptionMessage = LocalizationHelper.FormatLocalized(Resources.ResponseFileUnexpectedNode, xmlNodeEventArgs.LocalName);

                break;
            }

            throw new XmlException(exceptionMessage);
        }


        #region Input properties
        /// <summary>
        /// Maps to &lt;Components&gt; with &lt;Component&gt; items, following XmlSerializer default
        /// naming.
        /// </summary>
        public List<Component> Components
        {
            get
            {
                return m_Components;
            }
        }


        /// <summary>
        /// Items are &lt;Task&gt; elements inside &lt;ConfigurationTasks&gt;.
        /// </summary>
        [XmlArrayItem("Task")]
        public List<ConfigurationTask> ConfigurationTasks
        {
            get
            {
                return m_Tasks;
            }
        }


        /// <summary>
        /// Keeps the runtime error list out of the XML mapping.
        /// </summary>
        [XmlIgnore]
        public List<Exception> Errors
        {
            get
            {
                return m_Errors;
            }
        }


        public List<Property> Properties
        {
            get
            {
                return m_Properties;
            }
        }
        #endregion


        #region Instance variables
        private readonly List<Component> m_Components = new List<Component>();

        private readonly List<Property> m_Properties = new List<Property>();

        private readonly List<ConfigurationTask> m_Tasks = new List<ConfigurationTask>();

        private readonly List<Exception> m_Errors = new List<Exception>();
        #endregion
    }

    /// <summary>
    /// One Burn variable override. Name must be an overridable variable.
    /// </summary>
    public sealed class Property
    {
        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }


        [XmlAttribute]
        public string Value
        {
            get;
            set;
        }
    }

    public sealed class Component
    {
        /// <summary>
        /// Component needs to be forced to be installed responding to true- or yes-values.
        /// </summary>
        [XmlIgnore]
        internal bool IsForced
        {
            // "True" or "yes" in any letter case means forced. Any other value does not.
            get
            {
                return RawForce.IsMatchIgnoreCase(bool.TrueString) || RawForce.IsMatchIgnoreCase("yes");
            }
        }


        [XmlAttribute]
        public string Name
        {
            get;
            set;
        }


        [XmlAttribute("Force")]
        public string RawForce
        {
            get;
            set;
        }


        /// <summary>
        /// Kept as a raw string so a bad value does not fail deserialization. It is parsed on each
        /// read of RequestState.
        /// </summary>
        [XmlAttribute("RequestState")]
        public string RawRequestState
        {
            get;
            set;
        }
        /// <summary>
        /// The request state of a component as parsed from the request state attribute in the response file.
        /// </summary>
        [XmlIgnore]
        internal RequestState RequestState
        {
            get
            {
                try
                {
                    // Case-insensitive. Numeric strings also parse, to whatever value they give.
                    // Each failed read is logged again.
                    return (RequestState)Enum.Parse(typeof(RequestState), RawRequestState, true);
                }
                catch (Exception exception)
                {
                    ChromeleonBa.Logger.LogError(string.Format("[ResponseFile] {0}: Invalid request state: {1}", RawRequestState, Name), exception);

                    return RequestState.None;
                }
            }
        }
    }
}
