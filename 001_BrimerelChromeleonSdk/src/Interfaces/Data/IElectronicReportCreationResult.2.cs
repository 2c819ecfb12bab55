using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Gets information about electronic report creation.
    /// </summary>
    public interface IElectronicReportCreationResult
    {
        /// <summary>
        /// Gets a value indicating whether the creation was successful.
        /// </summary>
        bool Successful { get; }

        /// <summary>
        /// Gets the electronic report; null if <see cref="Successful">Successful</see> is false.
        /// </summary>
        IElectronicReport ElectronicReport { get; }

        /// <summary>
        /// Gets the information (warnings and errors).
        /// </summary>
        IEnumerable<ILogItem> CreationInfo { get; }
    }
}
