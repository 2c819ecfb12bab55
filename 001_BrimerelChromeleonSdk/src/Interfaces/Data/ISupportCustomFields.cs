using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  /// Interface defined to support custom fields in data source type SDK. A <see cref="TypeBase{T,TAdaptee,TProperty}"/> type must implement this interface
  /// to augment it with custom field functionality.
  /// </summary>
  internal interface ISupportCustomFields
  {
    /// <summary>
    /// Returns a custom field declaration for the given short name.
    /// </summary>
    /// <param name="shortName">A unique name within tis field collection that identifies the custom field.</param>    
    IFieldDefinition GetFieldDefinition(string shortName);
  }
}
