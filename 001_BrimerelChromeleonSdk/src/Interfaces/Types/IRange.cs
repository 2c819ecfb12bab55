namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Represents a range restriction for a value.
    /// </summary>
    /// <typeparam name="T">Datatype of the value to restrict</typeparam>
    public interface IRange<T>
    {
        /// <summary>
        /// Both bounds share type T; IRange of DateTime serves ITypeDateTime.Range.
        /// </summary>
        T Minimum { get; }

        T Maximum { get; }
    }
}
