namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    /// <summary>
    /// Representing all possible kind of symbol that can handle
    /// by a device, </summary>
    public interface ISymbol
    {
        /// <summary>
        /// Gets the name of the command (short). Can be used to refer to the parameter in a stage (aka: sample set component)
        ///  as well as in a script or expression.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the unique access path of the symbol.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Gets parent symbol, null if no parent
        /// </summary>
        ISymbol Parent { get; }

        /// <summary>
        /// Gets children symbols, count zero if no children
        /// Note: this collection is dynamic,
        /// </summary>
        ISymbolList Children { get; }

        /// <summary>
        /// Returns a child symbol with the given symbol path relative to this symbol.
        /// </summary>
        /// <param name="symbolPath">
        /// A symbol path which is interpreted relative to this symbol.
        /// It is composed of the symbol names separated by the path separator char.
        /// A dot (.) or slash (/) can be used as the path separator. Symbol names
        /// cannot include any of these path separator chars.
        /// </param>
        /// <returns>The requested child symbol or null if a symbol wiith the specified name is not a child of this symbol.</returns>
        ISymbol FindChild(string symbolPath);

        /// <summary>
        /// Gets a value to represent the audit level of the symbol
        /// </summary>
        AuditLevel AuditLevel { get; }
    }
}
