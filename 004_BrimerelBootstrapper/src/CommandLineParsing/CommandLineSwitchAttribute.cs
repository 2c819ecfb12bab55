/*
 * Marks a method as the handler for one command-line switch. The short and long names are stored
 * without the "/" marker, and their getters add it back. Matches decides whether a raw argument
 * selects this switch: a flag must match either whole form, while a valued switch must begin with
 * a form followed by ":". Description fetches localized help text from SwitchLocalization, keyed
 * by the bare long name.
 */
using System;

using Brimerel.Bootstrapper.Utilities;


namespace Brimerel.Bootstrapper.CommandLineParsing
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class CommandLineSwitchAttribute : Attribute
    {
        /// <summary>
        /// Names are stored exactly as given, without the marker, and the ShortForm and LongForm
        /// getters prepend it. isFlag decides whether Matches expects a value after the separator.
        /// </summary>
        internal CommandLineSwitchAttribute(string shortForm, string longForm, bool isFlag)
        {
            ShortForm = shortForm;
            LongForm = longForm;
            IsFlag = isFlag;
        }


        internal string Description
        {
            get
            {
                // The key is the bare long name, for example "config". If the long name is not a
                // key in SwitchLocalization.Descriptions, the dictionary indexer throws
                // KeyNotFoundException.
                return SwitchLocalization.Descriptions[LongFormWithoutMarker];
            }
        }

        internal bool IsFlag { get; private set; }

        internal string LongForm
        {
            get
            {
                return Marker + m_LongForm;
            }
            private set
            {
                m_LongForm = value;
            }
        }

        private string LongFormWithoutMarker
        {
            get
            {
                return m_LongForm;
            }
        }

        internal static string Marker
        {
            get
            {
                return SwitchMarker;
            }
        }

        internal static string Separator
        {
            get
            {
                return SwitchSeparator;
            }
        }

        internal string ShortForm
        {
            get
            {
                return Marker + m_ShortForm;
            }
            private set
            {
                m_ShortForm = value;
            }
        }

        internal string ShortFormWithoutMarker
        {
            get
            {
                return m_ShortForm;
            }
        }


        internal bool Matches(string candidate)
        {
            if (IsFlag)
            {
                return candidate.IsMatch(ShortForm) || candidate.IsMatch(LongForm);
            }
            else
            {
                // A valued switch needs the separator right after its name. With long form
                // "config", "/config:Wake-Up" matches, but "/config" alone does not. StartsWith
                // with InvariantCulture compares case-sensitively.
                return candidate.StartsWith(ShortForm + SwitchSeparator, StringComparison.InvariantCulture) || candidate.StartsWith(LongForm + SwitchSeparator, StringComparison.InvariantCulture);
            }
        }


        #region Instance variables
        private string m_ShortForm;
        private string m_LongForm;
        #endregion


        #region Constants
        private const string SwitchMarker = "/";
        private const string SwitchSeparator = ":";
        #endregion
    }
}
