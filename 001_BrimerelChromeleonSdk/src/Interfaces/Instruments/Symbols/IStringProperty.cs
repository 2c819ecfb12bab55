using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    public interface IStringProperty : IProperty
    {
        ITypeString CmType { get; }
        /// <summary>
        /// Read it again after OnlineValueChanged instead of caching it; the event carries no
        /// value.
        /// </summary>
        string OnlineValue { get; }

        /// <summary>
        /// Occurs when the online value for this property changes.
        /// </summary>
        event EventHandler OnlineValueChanged;
    }
}
