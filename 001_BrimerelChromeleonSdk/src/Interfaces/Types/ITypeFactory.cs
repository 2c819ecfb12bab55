namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    using System;
    using System.Collections.Generic;

    /// <content>
    ///  An interface which is the factory for types.
    /// </content>
    public interface ITypeFactory
    {
        /// <summary>
        /// Create a <see cref="IDiscreteValue{Double}" />.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="IDiscreteValue{Double}" /> instance.</returns>
        IDiscreteValue<double> CreateDiscreteValue(double value, string name);

        /// <summary>
        /// Create a <see cref="IDiscreteValue{DateTimeOffset}" />.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="IDiscreteValue{DateTimeOffset}" /> instance.</returns>
        IDiscreteValue<DateTimeOffset> CreateDiscreteValue(DateTimeOffset value, string name);

        /// <summary>
        /// Create a <see cref="IDiscreteValue{DateTime}" />.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="IDiscreteValue{DateTime}" /> instance.</returns>
        IDiscreteValue<DateTime> CreateDiscreteValue(DateTime value, string name);

        /// <summary>
        /// Create a <see cref="IDiscreteValue{T}" /> with type string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="IDiscreteValue{String}" /> instance.</returns>
        IDiscreteValue<string> CreateDiscreteValue(string value, string name);

        /// <summary>
        /// Create a <see cref="IRange{Double}" />.
        /// </summary>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        /// <returns>The <see cref="IRange{Double}" />.</returns>
        IRange<double> CreateRange(double minimum, double maximum);

        /// <summary>
        /// Create a <see cref="IRange{DateTimeOffset}" />.
        /// </summary>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        /// <returns>The <see cref="IRange{DateTimeOffset}" />.</returns>
        IRange<DateTimeOffset> CreateRange(DateTimeOffset minimum, DateTimeOffset maximum);

        /// <summary>
        /// Create a <see cref="IRange{DateTime}" />.
        /// </summary>
        /// <param name="minimum">The minimum.</param>
        /// <param name="maximum">The maximum.</param>
        /// <returns>The <see cref="IRange{DateTime}" />.</returns>
        IRange<DateTime> CreateRange(DateTime minimum, DateTime maximum);

        /// <summary>
        /// Create a <see cref="ITypeNumeric"/>.
        /// </summary>
        /// <param name="digits">The digits.</param>
        /// <param name="unit">The unit.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="range">The range.</param>
        /// <param name="discreteValues">The discrete values.</param>
        /// <returns>The <see cref="ITypeNumeric"/>.</returns>
        ITypeNumeric CreateNumericType(int digits, string? unit, double? defaultValue, IRange<double>? range, IEnumerable<IDiscreteValue<double>>? discreteValues);

        /// <summary>
        /// Create a <see cref="ITypeNumeric"/>.
        /// </summary>
        /// <param name="digits">The digits.</param>
        /// <param name="unit">The unit.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <param name="discreteValues">The discrete values.</param>
        /// <returns>The <see cref="ITypeNumeric"/>.</returns>
        ITypeNumeric CreateNumericType(int digits, string? unit, double? defaultValue, double min, double max, IEnumerable<IDiscreteValue<double>>? discreteValues);

        /// <summary>
        /// Create a <see cref="ITypeNumeric"/>.
        /// </summary>
        /// <param name="digits">The digits.</param>
        /// <param name="unit">The unit.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="range">The range.</param>
        /// <returns>The <see cref="ITypeNumeric"/>.</returns>
        ITypeNumeric CreateNumericType(int digits, string? unit, double? defaultValue, IRange<double>? range);

        /// <summary>
        /// Create a <see cref="ITypeNumeric"/>.
        /// </summary>
        /// <param name="digits">The digits.</param>
        /// <param name="unit">The unit.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <returns>The <see cref="ITypeNumeric"/>.</returns>
        ITypeNumeric CreateNumericType(int digits, string? unit, double? defaultValue, double min, double max);

        /// <summary>
        /// Create a <see cref="ITypeString"/>.
        /// </summary>
        /// <param name="maxLength">Maximum length.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="discreteValues">The discrete values.</param>
        /// <returns>The <see cref="ITypeString"/>.</returns>
        ITypeString CreateStringType(int maxLength, string? defaultValue, IEnumerable<IDiscreteValue<string>>? discreteValues);

        /// <summary>
        /// Create a <see cref="ITypeString"/>.
        /// </summary>
        /// <param name="maxLength">Maximum length.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The <see cref="ITypeString"/>.</returns>
        ITypeString CreateStringType(int maxLength, string? defaultValue);

        /// <summary>
        /// Create a <see cref="ITypeDateTimeOffset"/>.
        /// </summary>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="range">The range.</param>
        /// <returns>The <see cref="ITypeDateTimeOffset"/>.</returns>
        ITypeDateTimeOffset CreateDateTimeOffsetType(DateTimeOffset? defaultValue, IRange<DateTimeOffset>? range);

        /// <summary>
        /// Create a <see cref="ITypeDateTimeOffset"/>.
        /// </summary>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <returns>The <see cref="ITypeDateTimeOffset"/>.</returns>
        ITypeDateTimeOffset CreateDateTimeOffsetType(DateTimeOffset? defaultValue, DateTimeOffset min, DateTimeOffset max);

        /// <summary>
        /// Create a <see cref="ITypeDateTimeOffset"/>.
        /// </summary>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <param name="discreteValues">The discrete values.</param>
        /// <returns>The <see cref="ITypeDateTimeOffset"/>.</returns>
        ITypeDateTimeOffset CreateDateTimeOffsetType(DateTimeOffset? defaultValue, DateTimeOffset min, DateTimeOffset max, IEnumerable<IDiscreteValue<DateTimeOffset>>? discreteValues);

        /// <summary>
        /// Create a <see cref="ITypeDateTimeOffset"/>.
        /// </summary>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="range">The range.</param>
        /// <param name="discreteValues">The discrete values.</param>
        /// <returns>The <see cref="ITypeDateTimeOffset"/>.</returns>
        ITypeDateTimeOffset CreateDateTimeOffsetType(DateTimeOffset? defaultValue, IRange<DateTimeOffset>? range, IEnumerable<IDiscreteValue<DateTimeOffset>>? discreteValues);

        /// <summary>
        /// Create a <see cref="ITypeDateTime"/>
        /// </summary>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="range">The range.</param>
        /// <returns>The <see cref="ITypeDateTime"/>.</returns>
        ITypeDateTime CreateDateTimeType(DateTime? defaultValue, IRange<DateTime>? range);

        /// <summary>
        /// Create a <see cref="ITypeDateTime"/>
        /// </summary>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <returns>The <see cref="ITypeDateTime"/>.</returns>
        ITypeDateTime CreateDateTimeType(DateTime? defaultValue, DateTime min, DateTime max);

        /// <summary>
        /// Create a <see cref="ITypeDateTime"/>
        /// </summary>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        /// <param name="discreteValues">The discrete values.</param>
        /// <returns>The <see cref="ITypeDateTime"/>.</returns>
        ITypeDateTime CreateDateTimeType(DateTime? defaultValue, DateTime min, DateTime max, IEnumerable<IDiscreteValue<DateTime>>? discreteValues);

        /// <summary>
        /// Create a <see cref="ITypeDateTime"/>
        /// </summary>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="range">The range.</param>
        /// <param name="discreteValues">The discrete values.</param>
        /// <returns>The <see cref="ITypeDateTime"/>.</returns>
        ITypeDateTime CreateDateTimeType(DateTime? defaultValue, IRange<DateTime>? range, IEnumerable<IDiscreteValue<DateTime>>? discreteValues);

        /// <summary>
        /// Get the unit converter.
        /// </summary>
        /// <returns>The <see cref="IUnitConverter"/>/</returns>
        IUnitConverter GetUnitConverter();
    }
}
