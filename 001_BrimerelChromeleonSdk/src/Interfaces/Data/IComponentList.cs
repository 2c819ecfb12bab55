/*
 * Declares read access to a processing method's components: enumeration, lookup by index, and the
 * concentration level and custom field definitions that belong to the list as a whole.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;

    /// <summary>
    /// The components of a processing method.
    /// </summary>
    public interface IComponentList : System.Collections.Generic.IEnumerable<IComponent>
    {
        IConcentrationLevelDefinitionCollection ConcentrationLevelDefinitions { get; }
        IFieldDefinitionCollection CustomFieldDefinitions { get; }
        IComponent this[int index] { get; }
    }
}
