namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Definition of a string custom field.
    /// </summary>
    public interface IStringFieldDefinition : IFieldDefinition
    {
        /// <summary>
        /// Shares ITypeString with string parameters and properties.
        /// </summary>
        ITypeString CmType { get; }
    }
}
