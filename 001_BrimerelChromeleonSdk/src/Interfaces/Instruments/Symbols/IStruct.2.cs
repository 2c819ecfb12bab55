using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    /// <summary>
    /// Interface IStruct represents a symbol, which described a real world channel, pump etc.
    /// </summary>
    /// <remarks>
    /// Method overview:
    /// 1.	DefaultSetProperty.
    /// 2.	DefaultGetProperty.
    /// </remarks>
    /// <seealso cref="ISymbol" />
    public interface IStruct : ISymbol
    {
        /// <summary>
        /// Gets the default property of this structure to query.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The default query property.</value>
        IProperty DefaultGetProperty { get; }

        /// <summary>
        /// Gets the default property of this structure to set a value to.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The default set property.</value>
        IProperty DefaultSetProperty { get; }
    }
}
