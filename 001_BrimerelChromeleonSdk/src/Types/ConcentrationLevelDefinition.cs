/*
 * Presents a Chromeleon custom field as a concentration level definition, with its name,
 * description, numeric type and context all read from or written to the adaptee.
 */
namespace Brimerel.Chromeleon.Sdk.Types {
  using Dionex.Chromeleon.Data;
  using Brimerel.Chromeleon.Sdk.Interfaces.Types;
  using Brimerel.Chromeleon.Sdk.Utilities;
  using Common;

  internal class ConcentrationLevelDefinition : AdapterItem<Dionex.Chromeleon.Data.ICustomField>, IConcentrationLevelDefinition {
    public ConcentrationLevelDefinition(Dionex.Chromeleon.Data.ICustomField adaptee)
      : base(adaptee)
    {
    }

    /// <summary>
    /// Null when the field has no type definition or when its SDK wrapper is not a numeric type.
    /// </summary>
    public ITypeNumeric CmType => Adaptee.TypeDefinition != null ? TypeCache.GetSdkWrapper(Adaptee.TypeDefinition) as ITypeNumeric : null;

    public string Description => Adaptee.GetDescription();

    public string Name => Adaptee.ShortName;

    public FieldDefinitionContext Context {
      get { return Adaptee.ValueItemType.TryGetFieldDefinitionContext(); }
      set {
        // Unknown is rejected with an ArgumentException; any other context maps to the adaptee's
        // value item type.
        if (value == FieldDefinitionContext.Unknown)
          throw new System.ArgumentException(Properties.Resources.InvalidFieldDefinitionContext);
        Adaptee.ValueItemType = value.GetValueItemType();
      }
    }
  }
}
