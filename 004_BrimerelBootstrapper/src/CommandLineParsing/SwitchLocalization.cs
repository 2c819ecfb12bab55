/*
 * Maps each bare switch name, without the "/" marker, to its localized help text from the
 * resources. CommandLineSwitchAttribute.Description looks up this table by long form.
 */
using System.Collections.Generic;

using Brimerel.Bootstrapper.Properties;


namespace Brimerel.Bootstrapper.CommandLineParsing
{
    internal static class SwitchLocalization
    {
        internal static Dictionary<string, string> Descriptions
        {
            get
            {
                return s_SwitchDescriptions;
            }
        }


        #region Instance variables
        /// <summary>
        /// Built once, when the class is first used. The keys are the six constants below, so a
        /// lookup for any other name fails.
        /// </summary>
        private static readonly Dictionary<string, string> s_SwitchDescriptions = new Dictionary<string, string>()
        {
            {ResponseFileSwitch, Resources.ResponseFilePath},
            {SkipConfigurationSwitch, Resources.SkipConfiguration},
            {SkipInstallationQualificationSwitch, Resources.SkipInstallationQualification},
            {IgnoreBlockersSwitch, Resources.IgnoreBlockers},
            {ConfigureSwitch, Resources.ConfigurationSwitch},
            {ListComponentsSwitch, Resources.ListComponentsSwitch}
        };
        #endregion


        #region Constants
        internal const string ResponseFileSwitch = "responsefile";
        internal const string SkipConfigurationSwitch = "skipconfig";
        internal const string SkipInstallationQualificationSwitch = "skipiq";
        internal const string IgnoreBlockersSwitch = "ignoreblockers";
        internal const string ConfigureSwitch = "config";
        internal const string ListComponentsSwitch = "listcomponents";
        #endregion
    }
}
