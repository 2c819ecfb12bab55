using System;
using System.Collections.Generic;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.Properties;


namespace Brimerel.Bootstrapper.CommandLineParsing
{
    /// <summary>
    /// Duplicates are dropped by the set's equality. ToString and AddFromString share the comma
    /// format, but enumeration order is not guaranteed.
    /// </summary>
    internal sealed class ConfigurationTaskSet : HashSet<ConfigurationTask>
    {
        #region Internals
        /// <summary>
        /// Null or empty input throws. Empty entries are skipped, so "A,,B" adds A and B, and ","
        /// passes the check but adds nothing.
        /// </summary>
        internal void AddFromString(string taskSetAsString)
        {
            // [ResponseFileExporter] Content of BaPostInstallationTasks variable:
            //     (default: all)
            // [CustomCommandLine] Command line option '/CONFIG:Wake-Up' is being parsed
            // [CommandLineSwitchAttribute] '/CONFIG:Wake-Up' matches short form '/CONFIG'
            // [ResponseFileExporter] Content of BaPostInstallationTasks variable:
            //     Wake-Up

            if (string.IsNullOrEmpty(taskSetAsString))
            {
                // Early output (not just an optimization). Not having tasks at this point is an inconsistent state.

                throw new ArgumentException(Resources.ConfigurationTaskListEmpty);
            }

            // Note: We do not check whether duplicate or invalid tasks are passed.
            foreach (string single in taskSetAsString.Split(new[] { s_Separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                ConfigurationTask current = new ConfigurationTask(single);

                // False means an equal task is already in the set. This is only logged, not
                // thrown.
                if (!Add(current))
                {
                    ChromeleonBa.Logger.Log(LogLevel.Error, string.Format("Overriding existing configuration task execution, now: {0}", current));
                }
            }
        }


        public override string ToString()
        {
            return string.Join(s_Separator.ToString(), this);
        }
        #endregion


        #region Constants
        private static readonly char s_Separator = ',';
        #endregion
    }
}
