namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a method that takes an injection and returns a collection of sheet names.
    /// </summary>
    /// <param name="injection">The injection data.</param>
    /// <returns>Returns the requested collection.</returns>
    public delegate IEnumerable<string> SheetsToReportDelegate(IInjection injection);
}
