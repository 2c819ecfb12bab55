namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Definition of a numeric custom field.
    /// </summary>
    public interface INumericFieldDefinition : IFieldDefinition
    {
        /// <summary>
        /// Shares ITypeNumeric with numeric parameters and properties.
        /// </summary>
        ITypeNumeric CmType { get; }
    }
}
