namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Definition of a DateTime custom field
    /// </summary>
    public interface IDateTimeFieldDefinition : IFieldDefinition
    {
        /// <summary>
        /// Uses the same ITypeDateTime as IDateTimeValue, with default, range and discrete values.
        /// </summary>
        ITypeDateTime CmType { get; }
    }
}
