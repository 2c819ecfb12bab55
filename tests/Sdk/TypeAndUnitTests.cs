/*
 * Checks the type factory's numeric and string value types and the unit converter's conversions.
 * Each test opens a CmSdkScope and uses only the factory or converter it gets from CmSdk inside
 * that scope. The xUnit collection attribute makes these tests run one at a time with the other
 * classes in SdkScopeCollection.
 */
using System;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Xunit;

namespace Brimerel.Tests.Sdk
{
    [Collection(SdkScopeCollection.Name)]
    public class TypeAndUnitTests
    {
        /// <summary>
        /// Each row pairs an input with the expected error: 1.5 passes, 12.0 is expected to be out
        /// of range, 1.234 is expected to have too many digits, and a missing value is expected to
        /// give Unknown.
        /// </summary>
        [Theory]
        [InlineData(1.5, ValidationError.None)]
        [InlineData(12.0, ValidationError.OutOfRange)]
        [InlineData(1.234, ValidationError.TooManyDigits)]
        [InlineData(null, ValidationError.Unknown)]
        public void NumericTypeValidatesRangeDigitsAndMissingValue(double? value, ValidationError expected)
        {
            using (new CmSdkScope())
            {
                var type = CmSdk.GetTypeFactory().CreateNumericType(2, "ml/min", 1.0, 0.05, 10.0);

                var result = type.Validate(value);

                Assert.Equal(expected, result.Error);
                // Success is expected to be true exactly when Error is None, so every row checks
                // both properties.
                Assert.Equal(expected == ValidationError.None, result.Success);
            }
        }

        [Fact]
        public void StringTypeRejectsTooLongValuesAndDefaults()
        {
            using (new CmSdkScope())
            {
                var factory = CmSdk.GetTypeFactory();
                // The type takes a limit of 4 with "abc" as its value: "abcd" at 4 characters
                // passes and "abcde" at 5 is expected to be OutOfRange.
                var type = factory.CreateStringType(4, "abc");

                Assert.True(type.Validate("abcd").Success);
                Assert.Equal(ValidationError.OutOfRange, type.Validate("abcde").Error);
                // A limit of 2 with the 3-character "abc" is expected to be refused at creation,
                // not at validation.
                Assert.Throws<ArgumentException>(() => factory.CreateStringType(2, "abc"));
                // The cast picks the overload that takes an IRange, and a null range is expected
                // to throw ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => factory.CreateNumericType(1, "bar", null, (IRange<double>)null));
            }
        }

        [Fact]
        public void ConvertsBetweenUnitsOfOneDimension()
        {
            using (new CmSdkScope())
            {
                var converter = CmSdk.GetUnitConverter();

                // TryConvert accepts a unit name string or a Unit value on either side; 1.5 ml/min
                // becomes 1500 µl/min, compared to 9 decimal places.
                Assert.True(converter.TryConvert("ml/min", Unit.MicroLiterPerMin, 1.5, out var flow));
                Assert.Equal(1500.0, flow, 9);
                // 40 °C times 9/5 plus 32 gives 104 °F, so offset units are expected to convert as
                // well as scaled ones.
                Assert.True(converter.TryConvert(Unit.Celsius, Unit.Fahrenheit, 40.0, out var temperature));
                Assert.Equal(104.0, temperature, 9);
                // 100 bar equals 10 MPa, and "MegaPascal" is accepted as a name.
                Assert.True(converter.TryConvert("bar", "MegaPascal", 100.0, out var pressure));
                Assert.Equal(10.0, pressure, 9);
                Assert.Equal(Unit.Bar, converter.GetUnit("bar"));
            }
        }

        [Fact]
        public void RefusesUnitsOfAnotherDimensionOrUnknownNames()
        {
            using (new CmSdkScope())
            {
                var converter = CmSdk.GetUnitConverter();

                // Pressure and volume are different dimensions, so the conversion fails and the
                // out value is expected to keep the input, 2.0.
                Assert.False(converter.TryConvert("bar", Unit.MilliLiter, 2.0, out var result));
                Assert.Equal(2.0, result);
                Assert.False(converter.TryConvert("furlong", "m", 2.0, out result));
                // A name the converter does not know maps to Unit.None instead of throwing.
                Assert.Equal(Unit.None, converter.GetUnit("furlong"));
            }
        }
    }
}
