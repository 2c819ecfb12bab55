using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    public interface INumericProperty : IProperty
    {
        ITypeNumeric CmType { get; }
        /// <summary>
        /// Nullable; read it again after OnlineValueChanged instead of caching it, since the event
        /// carries no value.
        /// </summary>
        double? OnlineValue { get; }

        /// <summary>
        /// Occurs when the online value for this property changes.
        /// </summary>
        event EventHandler OnlineValueChanged;
    }
}
