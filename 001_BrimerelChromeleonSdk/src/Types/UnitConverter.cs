/*
 * Converts numeric values between physical units named either by SDK Unit values or by strings,
 * delegating name lookup and arithmetic to Dionex.Common.PhysicalUnits. Each string is looked up
 * first as a localized name and, if that gives Unit.None, as a non-localized name. SDK units are
 * mapped to platform units with GetAdaptee. Every TryConvert sets result to the input value first,
 * so a false return leaves the value unchanged. It returns true only after a conversion that the
 * platform reports as possible.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Types
{
    internal class UnitConverter : IUnitConverter
    {
        /// <summary>
        /// A null or empty source name returns false with result equal to value. If neither lookup
        /// finds the source name, the unit stays None and IsConvertible decides the outcome.
        /// </summary>
        public bool TryConvert(string sourceUnit, Unit targetUnit, double value, out double result)
        {
            result = value;

            if (string.IsNullOrEmpty(sourceUnit))
                return false;

            var sourceUnitInLocale = Dionex.Common.PhysicalUnits.FindForLocalizedName(sourceUnit);

            if (sourceUnitInLocale == Dionex.Common.PhysicalUnits.Unit.None)
                sourceUnitInLocale = Dionex.Common.PhysicalUnits.FindForNonLocalizedName(sourceUnit);

            if (!Dionex.Common.PhysicalUnits.IsConvertible(sourceUnitInLocale, targetUnit.GetAdaptee()))
                return false;

            result = Dionex.Common.PhysicalUnits.Convert(sourceUnitInLocale, targetUnit.GetAdaptee(), value);
            return true;
        }

        public bool TryConvert(Unit sourceUnit, string targetUnit, double value, out double result)
        {
            result = value;

            if (string.IsNullOrEmpty(targetUnit))
                return false;

            var targetUnitInLocale = Dionex.Common.PhysicalUnits.FindForLocalizedName(targetUnit);
            if (targetUnitInLocale == Dionex.Common.PhysicalUnits.Unit.None)
                targetUnitInLocale = Dionex.Common.PhysicalUnits.FindForNonLocalizedName(targetUnit);

            if (!Dionex.Common.PhysicalUnits.IsConvertible(sourceUnit.GetAdaptee(), targetUnitInLocale))
                return false;

            result = Dionex.Common.PhysicalUnits.Convert(sourceUnit.GetAdaptee(), targetUnitInLocale, value);
            return true;
        }

        /// <summary>
        /// No name lookup is needed here, only the convertibility check before converting.
        /// </summary>
        public bool TryConvert(Unit sourceUnit, Unit targetUnit, double value, out double result)
        {
            result = value;
            if (!Dionex.Common.PhysicalUnits.IsConvertible(sourceUnit.GetAdaptee(), targetUnit.GetAdaptee()))
                return false;

            result = Dionex.Common.PhysicalUnits.Convert(sourceUnit.GetAdaptee(), targetUnit.GetAdaptee(), value);
            return true;
        }

        public bool TryConvert(string sourceUnit, string targetUnit, double value, out double result)
        {
            result = value;
            // If either name is null or empty, the method returns false before any lookup.
            if (string.IsNullOrEmpty(sourceUnit) || string.IsNullOrEmpty(targetUnit))
                return false;

            var targetUnitInLocale = Dionex.Common.PhysicalUnits.FindForLocalizedName(targetUnit);
            if (targetUnitInLocale == Dionex.Common.PhysicalUnits.Unit.None)
                targetUnitInLocale = Dionex.Common.PhysicalUnits.FindForNonLocalizedName(targetUnit);

            var sourceUnitInLocale = Dionex.Common.PhysicalUnits.FindForLocalizedName(sourceUnit);
            if (sourceUnitInLocale == Dionex.Common.PhysicalUnits.Unit.None)
                sourceUnitInLocale = Dionex.Common.PhysicalUnits.FindForNonLocalizedName(sourceUnit);

            if (!Dionex.Common.PhysicalUnits.IsConvertible(sourceUnitInLocale, targetUnitInLocale))
                return false;

            result = Dionex.Common.PhysicalUnits.Convert(sourceUnitInLocale, targetUnitInLocale, value);
            return true;
        }

        /// <summary>
        /// There is no empty check here: source goes straight to the lookups, and a name that
        /// neither lookup matches yields the SDK wrapper of Unit.None.
        /// </summary>
        public Unit GetUnit(string source)
        {
            var unit = Dionex.Common.PhysicalUnits.FindForLocalizedName(source);
            if (unit == Dionex.Common.PhysicalUnits.Unit.None)
                unit = Dionex.Common.PhysicalUnits.FindForNonLocalizedName(source);
            return unit.GetSdkWrapper();
        }
    }
}
