namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Definition of a field; contains the name of the field and a description. A field
    /// can be custom field.
    /// </summary>
    public interface IFieldDefinition
    {
        /// <summary>
        /// Gets the system defined name of the field. This value is unique within the context
        /// of 2 individual fields.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the description of the field. This value can be null; if not null, the value is suitable for display
        /// in a user interface.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Context is the only settable member, so a definition can be moved between injection,
        /// sequence, component and global scope.
        /// </summary>
        FieldDefinitionContext Context { get; set; }
    }
}
