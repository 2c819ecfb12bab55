namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// The definition of a concentration level.
    /// </summary>
    public interface IConcentrationLevelDefinition : IFieldDefinition
    {
        ITypeNumeric CmType { get; }
    }
}
