using Brimerel.Bootstrapper.Utilities;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace Brimerel.Bootstrapper.CommandLineParsing
{
    /// <summary>
    /// Configuration tasks are specified as KeyValue pairs.
    /// </summary>
    public sealed class ConfigurationTask : IEquatable<ConfigurationTask>
    {
        /// <summary>
        /// Constant separator.
        /// </summary>
        private static readonly char s_Separator = '=';


        /// <summary>
        /// Default ctor.
        /// </summary>
        public ConfigurationTask()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ConfigurationTask"/> class from a string representation, if possible.
        /// </summary>
        /// <param name="stringRepresentation">String representation to initialize a task from.</param>
        /// <exception cref="ArgumentException">The specified string representation is not valid.</exception>
        /// <remarks>This constructor is expected to be used in scenarios where string representations of child actions are passed by
        /// command line, when nested actions should be executed.</remarks>
        public ConfigurationTask(string stringRepresentation)
        {
            InitializeFromString(stringRepresentation);
        }


        /// <summary>
        /// Configuration task name.
        /// </summary>
        [XmlAttribute()]
        public string Name { get; set; }


        /// <summary>
        /// Raw value of the associated configuration task.
        /// </summary>
        [XmlAttribute("Value")]
        public string RawValue { get; set; }


        /// <summary>
        /// Configuration task value.
        /// </summary>
        [XmlIgnore()]
        public string Value
        {
            get
            {
                // A whitespace-only raw value reads as empty. In XML the raw value is stored under
                // the "Value" attribute, and this property is not stored.
                if (!string.IsNullOrWhiteSpace(RawValue))
                {
                    return RawValue;
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// Determines whether two <see cref="ConfigurationTask"/> are equal.
        /// </summary>
        /// <param name="a">First <see cref="ConfigurationTask"/> to compare.</param>
        /// <param name="b">Second <see cref="ConfigurationTask"/> to compare.</param>
        /// <returns>True if the <see cref="ConfigurationTask"/> are equal.</returns>
        public static bool operator ==(ConfigurationTask a, ConfigurationTask b)
        {
            // The casts to object compare references, so this operator never calls itself.
            return (object)a != null ? a.Equals(b) : (object)b == null;
        }


        /// <summary>
        /// Determines whether two <see cref="ConfigurationTask"/> are not equal.
        /// </summary>
        /// <param name="a">First <see cref="ConfigurationTask"/> to compare.</param>
        /// <param name="b">Second <see cref="ConfigurationTask"/> to compare.</param>
        /// <returns>True if the <see cref="ConfigurationTask"/> are not equal.</returns>
        public static bool operator !=(ConfigurationTask a, ConfigurationTask b)
        {
            return !(a == b);
        }


        /// <summary>
        /// Determines whether two <see cref="ConfigurationTask"/> are equal.
        /// </summary>
        /// <param name="task">Other <see cref="ConfigurationTask"/>.</param>
        /// <returns>True if the <see cref="ConfigurationTask"/> are considered equal.</returns>
        public bool Equals(ConfigurationTask task)
        {
            // Only the names are compared and the values are ignored, so "a=1" and "a=2" count as
            // the same task.
            return (object.ReferenceEquals(this, task)) || (task != null && Name.IsMatch(task.Name));
        }


        /// <summary>
        /// Determines whether two <see cref="ConfigurationTask"/> are equal.
        /// </summary>
        /// <param name="obj">Other <see cref="ConfigurationTask"/>.</param>
        /// <returns>True if the <see cref="ConfigurationTask"/> are considered equal.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as ConfigurationTask);
        }


        /// <summary>
        /// Hash code of the <see cref="ConfigurationTask"/>.
        /// </summary>
        /// <returns>String hash code of its <see cref="Name"/> property.</returns>
        public override int GetHashCode()
        {
            // Names that IsMatch treats as equal must hash alike, so this and Equals must change
            // together. A null name hashes the same as an empty one.
            return !string.IsNullOrEmpty(Name) ? Name.GetHashCode() : string.Empty.GetHashCode();
        }


        /// <summary>
        /// Initializes the task from a string representation.
        /// </summary>
        /// <param name="stringRepresentation">Initialization string.</param>
        private void InitializeFromString(string stringRepresentation)
        {
            // An empty string throws ArgumentNullException as well, not only null.
            if (string.IsNullOrEmpty(stringRepresentation))
            {
                throw new ArgumentNullException("stringRepresentation");
            }


            // The limit of two parts splits only at the first '=', so "a=b=c" gives the name "a"
            // and the value "b=c". Empty entries are dropped, so "=x" or "a=" leaves one part and
            // is rejected below.
            string[] parts = stringRepresentation.Split(new char[] { s_Separator }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Count() != 2)
            {
                throw new ArgumentException(LocalizationHelper.FormatLocalized(Properties.Resources.ErrorTaskSpecification, stringRepresentation));
            }


            Name = parts[0];
            RawValue = parts[1];
        }


        /// <summary>
        /// Returns the string representation of the object.
        /// </summary>
        public override string ToString()
        {
            // This writes Value rather than RawValue, so a whitespace-only value comes out as
            // "name=".
            return string.Format("{0}{1}{2}", Name, s_Separator, Value);
        }
    }
}
