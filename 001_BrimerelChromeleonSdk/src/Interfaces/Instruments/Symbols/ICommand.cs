namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{


    /// <summary>
    /// Commands without parameters expose an empty Parameters list, not null.
    /// </summary>
    public interface ICommand : ISymbol
    {
        /// <summary>
        /// Gets the command parameter list. This list is empty if the command is not
        /// expecting any parameters.
        /// </summary>
        IParameterList Parameters { get; }
    }
}
