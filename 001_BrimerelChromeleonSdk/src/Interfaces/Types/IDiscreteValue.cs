namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Pairs a typed value with its Name, for lists such as ITypeDateTime.DiscreteValues.
    /// </summary>
    public interface IDiscreteValue<T>
    {
        T Value { get; }

        string Name { get; }

        /// <summary>
        /// If true, this value should be considered read-only. This is true for example for list boxes
        /// which are editable not but restricted to a set of fixed values.
        /// </summary>
        bool ReadOnly { get; }
    }
}
