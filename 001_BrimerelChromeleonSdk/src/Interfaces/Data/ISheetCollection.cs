namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// The sheets of a report template.
    /// </summary>
    public interface ISheetCollection : IEnumerable<ISheet>
    {
        ISheet this[string name] { get; }
        ISheet this[int index] { get; }
    }
}
