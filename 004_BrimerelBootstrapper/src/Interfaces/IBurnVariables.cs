/*
 * Reads and writes Burn engine variables by name in the engine's number, string and version kinds,
 * with a Contains check per kind so that a read can be guarded.
 */
namespace Brimerel.Bootstrapper.Interfaces
{
    using System;

    public interface IBurnVariables
    {
        bool ContainsNumber(string variableName);

        bool ContainsString(string variableName);

        bool ContainsVersion(string variableName);

        /// <summary>
        /// FormatString expands a value that is passed in directly, while GetFormattedString
        /// expands the value stored under a variable name.
        /// </summary>
        string FormatString(string variableValue);

        string GetFormattedString(string variableName);

        long GetNumber(string variableName);

        string GetString(string variableName);

        Version GetVersion(string variableName);

        void Override(string variableName, string variableValue);

        void SetNumber(string variableName, long number);

        void SetString(string variableName, string variableValue);

        void SetVersion(string variableName, Version version);
    }
}
