using Dionex.Chromeleon.Common.DataTypes;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
 /// <summary>
  /// Internal interface implemented by all SDK adapters on the data type objects. Using thius, a specific SDK adapter can give access to
  /// the underlying UIA object, the adaptee.
  /// </summary>
  internal interface ITypeAdapter
  {
    /// <summary>
    /// Gets the original UIA interface for this type.
    /// </summary>
    IType Adaptee { get; }

    /// <summary>
    /// Updates the type represented by this adapter with details from the other type.
    /// </summary>
    /// <param name="otherType">The type with the data that should be used to update the type of this adapter. It 
    /// has to have the same type identity (represents the same type) that the type this adapter is based on.</param>
    void Update(IType otherType);
  }
}
