namespace Brimerel.Bootstrapper.Models
{
    using System;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Brimerel.Bootstrapper.Interfaces;
    using Brimerel.Bootstrapper.Utilities;

    /// <summary>
    /// The engine's variables. A Get of a missing variable gives the empty value (empty string, 0,
    /// null) instead of throwing.
    /// </summary>
    internal sealed class BurnVariables : IBurnVariables
    {
        private static Engine Engine
        {
            get { return ChromeleonBa.Bootstrapper.Engine; }
        }

        public bool ContainsNumber(string variableName)
        {
            return Engine.NumericVariables.Contains(variableName);
        }

        public bool ContainsString(string variableName)
        {
            return Engine.StringVariables.Contains(variableName);
        }

        public bool ContainsVersion(string variableName)
        {
            return Engine.VersionVariables.Contains(variableName);
        }

        public string FormatString(string variableValue)
        {
            return Engine.FormatString(variableValue);
        }

        public string GetFormattedString(string variableName)
        {
            return FormatString(GetString(variableName));
        }

        public long GetNumber(string variableName)
        {
            return ContainsNumber(variableName) ? Engine.NumericVariables[variableName] : 0L;
        }

        public string GetString(string variableName)
        {
            return ContainsString(variableName) ? Engine.StringVariables[variableName] : string.Empty;
        }

        public Version GetVersion(string variableName)
        {
            return ContainsVersion(variableName) ? Engine.VersionVariables[variableName] : null;
        }

        /// <summary>
        /// Counts this run in BaExecutionCounter and keeps the first run's start time in
        /// BaStartTime, so a run resumed after a restart keeps its start time.
        /// </summary>
        internal void Initialize()
        {
            SetNumber("BaExecutionCounter", GetNumber("BaExecutionCounter") + 1);

            if (string.IsNullOrEmpty(GetString("BaStartTime")))
            {
                SetString("BaStartTime", DateTimeOffset.Now.SerializeToString());
            }
        }

        /// <summary>
        /// A value given on the command line or in a response file; it is stored as a string, as
        /// the engine does with command line values.
        /// </summary>
        public void Override(string variableName, string variableValue)
        {
            SetString(variableName, variableValue);
        }

        public void SetNumber(string variableName, long number)
        {
            Engine.NumericVariables[variableName] = number;
        }

        public void SetString(string variableName, string variableValue)
        {
            Engine.StringVariables[variableName] = variableValue;
        }

        public void SetVersion(string variableName, Version version)
        {
            Engine.VersionVariables[variableName] = version;
        }
    }
}
