using System;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Represents a strongly typed DateTime value.
    /// </summary>
    public interface ITypeDateTimeOffset
    {
        /// <summary>
        /// The default value.
        /// </summary>
        DateTimeOffset? Default { get; }

        /// <summary>
        /// Range restriction for the value.
        /// </summary>
        IRange<DateTimeOffset> Range { get; }

        /// <summary>
        /// a discrete set of values for this datatype.
        /// <note>
        /// Not every data type supports discrete values. To see if this property is supported
        /// use <see cref="ParameterDatatype.SupportsDiscreteValues"/>.
        /// </note>
        /// </summary>
        IEnumerable<IDiscreteValue<DateTimeOffset>> DiscreteValues { get; }

        /// <summary>
        /// Takes a nullable value, so null input can be validated too; Range and DiscreteValues
        /// describe the allowed set.
        /// </summary>
        IValidationResult Validate(DateTimeOffset? value);
    }
}
