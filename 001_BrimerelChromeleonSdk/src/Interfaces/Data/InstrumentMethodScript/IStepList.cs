namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    using System.Collections.Generic;

    using Instruments.Symbols;

    /// <summary>
    /// Manages a list of <see cref="IStep"/> objects.
    /// </summary>
    /// <remarks>
    /// <para>
    /// An <see cref="IStepList"/> is a read/write <see cref="IList&lt;IStep>"/> and <see cref="IScriptElementList"/>.
    /// </para>
    /// </remarks>
    public interface IStepList : IList<IStep>, IScriptElementList
    {
        /// <summary>
        /// Creates a step based on the specified symbol.
        /// </summary>
        IStep CreateStep(string symbolPath, string expression);

        /// <summary>
        /// Creates a step based on the specified symbol.
        /// </summary>
        IStep CreateStep(ISymbol symbol, string expression);
    }
}
