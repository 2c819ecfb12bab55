/*
 * Wraps a Chromeleon discrete value, which pairs a value with a name and a read-only flag. It
 * either wraps an existing adaptee or builds a new one from a value and a name, and its properties
 * read through to the adaptee.
 */
namespace Brimerel.Chromeleon.Sdk.Types {
  using Brimerel.Chromeleon.Sdk.Interfaces.Types;
  using Dionex.Chromeleon.Common.DataTypes;
  using Common;

  internal class DiscreteValue<T> : AdapterItem<global::Dionex.Chromeleon.Common.DataTypes.IDiscreteValue<T>>, Brimerel.Chromeleon.Sdk.Interfaces.Types.IDiscreteValue<T> {
    public DiscreteValue(global::Dionex.Chromeleon.Common.DataTypes.IDiscreteValue<T> adaptee)
      : base(adaptee) {
    }

    public DiscreteValue(T value, string name) {
      // Built this way, the new adaptee is writable; the three-argument constructor takes the flag
      // from its caller.
      var adaptee = new global::Dionex.Chromeleon.Common.DataTypes.DiscreteValue<T>(value, name) { ReadOnly = false };
      Adaptee = adaptee;
    }

    public DiscreteValue(T value, string name, bool readOnly) {
      var adaptee = new global::Dionex.Chromeleon.Common.DataTypes.DiscreteValue<T>(value, name) { ReadOnly = readOnly };
      Adaptee = adaptee;
    }

    public T Value => Adaptee.Value;

    public string Name => Adaptee.Name;

    /// <summary>
    /// Reports the adaptee's flag; this wrapper offers no setters of its own.
    /// </summary>
    public bool ReadOnly => Adaptee.ReadOnly;
  }
}
