namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Base interface for custom fields.
    /// </summary>
    public interface ICustomField
    {
        /// <summary>
        /// The typed subinterfaces add Value and Validate; the definition supplies name and
        /// context.
        /// </summary>
        IFieldDefinition Definition { get; }
    }
}
