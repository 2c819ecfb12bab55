using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    /// <summary>
    /// Interface IStringProperty represents a symbol, which holds a string as value.
    /// </summary>
    /// <seealso cref="IProperty" />
    public interface IStringProperty : IProperty
    {
        /// <summary>
        /// Gets the Chromeleon 7 SDK property value type.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The property value type.</value>
        ITypeString CmType { get; }

        /// <summary>
        /// Gets the Chromeleon 7 SDK online symbol value.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The online symbol value.</value>
        string OnlineValue { get; }

        /// <summary>
        /// Occurs when the Chromeleon 7 SDK online value has changed.
        /// </summary>
        event System.EventHandler OnlineValueChanged;
    }
}
