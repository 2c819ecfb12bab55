namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;
  using Types;
  using Types.Collections;

  /// <summary>
  /// Common features of different components within Chromeleon, like peaks, sub-peaks and components - they have a name and might have different properties like <see cref="ICustomField"/>.
  /// </summary>
  public interface IComponent
  {
    #region Methods

    /// <summary>
    /// Gets the unique identifier of the component - valid for several or all versions of an chromatogram this component.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Gets the name of the component.
    /// </summary>
    IStringValue Name { get; }

    /// <summary>
    /// Gets the comment of the component.
    /// </summary>
    IStringValue Comment { get; }

    /// <summary>
    /// The name of the channel the component was drawn.
    /// For example: "-" or "-, 280nm" or "PDA"
    /// </summary>
    IStringValue Channel { get; }

    /// <summary>
    /// Gets the retention time settings applied by the method/attached timtable.
    /// </summary>
    IRetentionTimeSettings RetentionTimeSettings { get; }

    /// <summary>
    /// A collection of custom fields added to the component.
    /// </summary>
    ICustomFieldCollection CustomFields { get; }

    /// <summary>
    /// The concentrations levels of a compound.
    /// The concentration level is a collection, where with level name like "Level 1" the concentration can be set.
    /// </summary>
    IConcentrationLevelCollection ConcentrationLevels { get; }

    #endregion
  }
}
