namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Contains different types of DataVaults
    /// </summary>
    public enum DataVaultType
    {
        /// <summary>
        /// A regular Chromeleon 7 Database
        /// </summary>
        Chromeleon7Database = 0,

        /// <summary>
        /// A legacy/PDAText DataVault
        /// </summary>
        Chromeleon6Legacy = 1
    }
}
