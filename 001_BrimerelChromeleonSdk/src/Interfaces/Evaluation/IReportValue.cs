/*
 * Declares a formula result that is a number, string, time, boolean or error; each Is flag tells
 * which typed accessor holds it.
 */
using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Evaluation
{
    public interface IReportValue
    {
        bool IsNumeric { get; }

        double NumericValue { get; }

        bool IsString { get; }

        string StringValue { get; }

        bool IsTime { get; }

        DateTime TimeValue { get; }

        bool IsBoolean { get; }

        bool BooleanValue { get; }

        bool IsError { get; }

        Exception ErrorValue { get; }

        object Value { get; }
    }
}
