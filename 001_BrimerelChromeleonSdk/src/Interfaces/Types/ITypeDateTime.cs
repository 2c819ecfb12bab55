/*
 * Describes a date-time type by an optional default, a range restriction, a set of discrete values
 * and a Validate method for candidate values.
 */
using System;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// Represents a strongly typed DateTime value.
    /// </summary>
    public interface ITypeDateTime
    {
        DateTime? Default { get; }

        IRange<DateTime> Range { get; }

        IEnumerable<IDiscreteValue<DateTime>> DiscreteValues { get; }

        IValidationResult Validate(DateTime? value);
    }
}
