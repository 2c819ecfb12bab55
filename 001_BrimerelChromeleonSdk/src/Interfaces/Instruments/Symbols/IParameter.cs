namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    /// <summary>
    /// A parameter whose Required is false may be left out of the dictionary passed to
    /// IInstrument.ExecuteCommand.
    /// </summary>
    public interface IParameter : ISymbol
    {
        /// <summary>
        /// Represents whether the name can be used to refer to the parameter when used in a script
        /// or as a command expression
        /// </summary>
        bool ByName { get; }

        /// <summary>
        /// Returns whether the parameter needs to be passed when executing a command or
        /// can be omitted
        /// </summary>
        bool Required { get; }
    }
}
