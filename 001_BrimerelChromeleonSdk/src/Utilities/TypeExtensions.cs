/*
 * Converts between the SDK's wrapper types and the Chromeleon data types they adapt, and applies a
 * changed global field type to the custom fields that use it. The unit and parse-error enums are
 * mapped by member name in switch statements, and SDK type interfaces are unwrapped by casting to
 * AdapterItem<T> and reading Adaptee. GenerateAdapter and the two context helpers choose a wrapper
 * class or an owner interface from a runtime type. The UpdateType overloads check that the SDK
 * definition is the same kind as the new Chromeleon type, then pass to one of three private
 * routines. Each routine validates every affected field's current value, remaps discrete values by
 * entry name, and only then pushes the new type into the SDK type adapter. Type mismatches and
 * failed validations are recorded on the result object through SetError, while a missing adapter
 * raises SdkException.
 */
namespace Brimerel.Chromeleon.Sdk.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Data;
    using Brimerel.Chromeleon.Sdk.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;
    using Brimerel.Chromeleon.Sdk.Properties;
    using Brimerel.Chromeleon.Sdk.Types;
    using ITypeAdapter = Brimerel.Chromeleon.Sdk.Interfaces.Types.ITypeAdapter;
    using Unit = Brimerel.Chromeleon.Sdk.Interfaces.Types.Unit;
    using ITypeNumeric = Dionex.Chromeleon.Common.DataTypes.ITypeNumeric;
    using ITypeString = Dionex.Chromeleon.Common.DataTypes.ITypeString;
    using ITypeDateTime = Dionex.Chromeleon.Common.DataTypes.ITypeDateTime;
    using NumericValue = Dionex.Chromeleon.Common.DataTypes.NumericValue;
    using StringValue = Dionex.Chromeleon.Common.DataTypes.StringValue;
    using DateTimeValue = Dionex.Chromeleon.Common.DataTypes.DateTimeValue;
    using TypeNumeric = Dionex.Chromeleon.Common.DataTypes.TypeNumeric;
    using TypeString = Dionex.Chromeleon.Common.DataTypes.TypeString;
    using TypeDateTime = Dionex.Chromeleon.Common.DataTypes.TypeDateTime;
    using ICustomField = Brimerel.Chromeleon.Sdk.Interfaces.Types.ICustomField;
    using IComponent = Brimerel.Chromeleon.Sdk.Interfaces.Data.IComponent;
    using IInjection = Brimerel.Chromeleon.Sdk.Interfaces.Data.IInjection;
    using ISequence = Brimerel.Chromeleon.Sdk.Interfaces.Data.ISequence;

    /// <summary>
    /// The class declares no fields, so every method works only on its arguments and the objects
    /// they reach, and calls need no particular order.
    /// </summary>
    internal static class TypeExtensions
    {        
        #region --------------------- Method-Region (public) -----------------------

        /// <summary>
        /// Gets the matching CM unit type.
        /// </summary>
        public static Dionex.Common.PhysicalUnits.Unit GetAdaptee(this Unit unit)
        {
            // Maps the SDK Unit enum onto the library's PhysicalUnits.Unit enum case by case, by
            // identical member name, so the result never depends on the two enums sharing numeric
            // values. GetSdkWrapper below mirrors this switch with the same pairs, so a unit added
            // to one enum must be added to both switches, or converting it throws.
            switch (unit)
            {
                // Unknown and None are separate members on both sides, and each maps to its own
                // counterpart rather than the two being merged.
                case Unit.Unknown:                      return Dionex.Common.PhysicalUnits.Unit.Unknown;
                case Unit.Kelvin:                       return Dionex.Common.PhysicalUnits.Unit.Kelvin;
                case Unit.Celsius:                      return Dionex.Common.PhysicalUnits.Unit.Celsius;
                case Unit.Fahrenheit:                   return Dionex.Common.PhysicalUnits.Unit.Fahrenheit;
                case Unit.Meter3:                       return Dionex.Common.PhysicalUnits.Unit.Meter3;
                case Unit.Liter:                        return Dionex.Common.PhysicalUnits.Unit.Liter;
                case Unit.MilliLiter:                   return Dionex.Common.PhysicalUnits.Unit.MilliLiter;
                case Unit.MicroLiter:                   return Dionex.Common.PhysicalUnits.Unit.MicroLiter;
                case Unit.Meter3PerSec:                 return Dionex.Common.PhysicalUnits.Unit.Meter3PerSec;
                case Unit.MicroLiterPerMin:             return Dionex.Common.PhysicalUnits.Unit.MicroLiterPerMin;
                case Unit.MicroLiterPerSec:             return Dionex.Common.PhysicalUnits.Unit.MicroLiterPerSec;
                case Unit.MilliLiterPerMin:             return Dionex.Common.PhysicalUnits.Unit.MilliLiterPerMin;
                case Unit.Hour:                         return Dionex.Common.PhysicalUnits.Unit.Hour;
                case Unit.Minute:                       return Dionex.Common.PhysicalUnits.Unit.Minute;
                case Unit.Second:                       return Dionex.Common.PhysicalUnits.Unit.Second;
                case Unit.MilliSecond:                  return Dionex.Common.PhysicalUnits.Unit.MilliSecond;
                case Unit.MicroSecond:                  return Dionex.Common.PhysicalUnits.Unit.MicroSecond;
                case Unit.MeterPerSec:                  return Dionex.Common.PhysicalUnits.Unit.MeterPerSec;
                case Unit.MilliMeterPerSec:             return Dionex.Common.PhysicalUnits.Unit.MilliMeterPerSec;
                case Unit.Ampere:                       return Dionex.Common.PhysicalUnits.Unit.Ampere;
                case Unit.MilliAmpere:                  return Dionex.Common.PhysicalUnits.Unit.MilliAmpere;
                case Unit.MicroAmpere:                  return Dionex.Common.PhysicalUnits.Unit.MicroAmpere;
                case Unit.NanoAmpere:                   return Dionex.Common.PhysicalUnits.Unit.NanoAmpere;
                case Unit.PicoAmpere:                   return Dionex.Common.PhysicalUnits.Unit.PicoAmpere;
                case Unit.Siemens:                      return Dionex.Common.PhysicalUnits.Unit.Siemens;
                case Unit.MilliSiemens:                 return Dionex.Common.PhysicalUnits.Unit.MilliSiemens;
                case Unit.MicroSiemens:                 return Dionex.Common.PhysicalUnits.Unit.MicroSiemens;
                case Unit.NanoSiemens:                  return Dionex.Common.PhysicalUnits.Unit.NanoSiemens;
                case Unit.Coulomb:                      return Dionex.Common.PhysicalUnits.Unit.Coulomb;
                case Unit.MicroCoulomb:                 return Dionex.Common.PhysicalUnits.Unit.MicroCoulomb;
                case Unit.NanoCoulomb:                  return Dionex.Common.PhysicalUnits.Unit.NanoCoulomb;
                case Unit.PerKelvin:                    return Dionex.Common.PhysicalUnits.Unit.PerKelvin;
                case Unit.PercentPerCelsius:            return Dionex.Common.PhysicalUnits.Unit.PercentPerCelsius;
                case Unit.Meter:                        return Dionex.Common.PhysicalUnits.Unit.Meter;
                case Unit.MilliMeter:                   return Dionex.Common.PhysicalUnits.Unit.MilliMeter;
                case Unit.MicroMeter:                   return Dionex.Common.PhysicalUnits.Unit.MicroMeter;
                case Unit.NanoMeter:                    return Dionex.Common.PhysicalUnits.Unit.NanoMeter;
                case Unit.Angstroem:                    return Dionex.Common.PhysicalUnits.Unit.Angstroem;
                case Unit.Counts:                       return Dionex.Common.PhysicalUnits.Unit.Counts;
                case Unit.CountsPerSec:                 return Dionex.Common.PhysicalUnits.Unit.CountsPerSec;
                case Unit.RIU:                          return Dionex.Common.PhysicalUnits.Unit.RIU;
                case Unit.MicroRIU:                     return Dionex.Common.PhysicalUnits.Unit.MicroRIU;
                case Unit.NanoRIU:                      return Dionex.Common.PhysicalUnits.Unit.NanoRIU;
                case Unit.RIUPerVolt:                   return Dionex.Common.PhysicalUnits.Unit.RIUPerVolt;
                case Unit.MicroRIUPerVolt:              return Dionex.Common.PhysicalUnits.Unit.MicroRIUPerVolt;
                case Unit.Pascal:                       return Dionex.Common.PhysicalUnits.Unit.Pascal;
                case Unit.KiloPascal:                   return Dionex.Common.PhysicalUnits.Unit.KiloPascal;
                case Unit.Bar:                          return Dionex.Common.PhysicalUnits.Unit.Bar;
                case Unit.MegaPascal:                   return Dionex.Common.PhysicalUnits.Unit.MegaPascal;
                case Unit.Psi:                          return Dionex.Common.PhysicalUnits.Unit.Psi;
                case Unit.None:                         return Dionex.Common.PhysicalUnits.Unit.None;
                case Unit.Percent:                      return Dionex.Common.PhysicalUnits.Unit.Percent;
                case Unit.PerPascal:                    return Dionex.Common.PhysicalUnits.Unit.PerPascal;
                case Unit.PerMegaBar:                   return Dionex.Common.PhysicalUnits.Unit.PerMegaBar;
                case Unit.Hertz:                        return Dionex.Common.PhysicalUnits.Unit.Hertz;
                case Unit.KiloHertz:                    return Dionex.Common.PhysicalUnits.Unit.KiloHertz;
                case Unit.MegaHertz:                    return Dionex.Common.PhysicalUnits.Unit.MegaHertz;
                case Unit.Volt:                         return Dionex.Common.PhysicalUnits.Unit.Volt;
                case Unit.MilliVolt:                    return Dionex.Common.PhysicalUnits.Unit.MilliVolt;
                case Unit.MicroVolt:                    return Dionex.Common.PhysicalUnits.Unit.MicroVolt;
                case Unit.Watt:                         return Dionex.Common.PhysicalUnits.Unit.Watt;
                case Unit.AU:                           return Dionex.Common.PhysicalUnits.Unit.AU;
                case Unit.MilliAU:                      return Dionex.Common.PhysicalUnits.Unit.MilliAU;
                case Unit.MicroAU:                      return Dionex.Common.PhysicalUnits.Unit.MicroAU;
                case Unit.KiloGram:                     return Dionex.Common.PhysicalUnits.Unit.KiloGram;
                case Unit.Gram:                         return Dionex.Common.PhysicalUnits.Unit.Gram;
                case Unit.AtomicMass:                   return Dionex.Common.PhysicalUnits.Unit.AtomicMass;
                case Unit.MolPerMeter3:                 return Dionex.Common.PhysicalUnits.Unit.MolPerMeter3;
                case Unit.MilliMolar:                   return Dionex.Common.PhysicalUnits.Unit.MilliMolar;
                case Unit.RIUPerSec:                    return Dionex.Common.PhysicalUnits.Unit.RIUPerSec;
                case Unit.NanoRIUPerHour:               return Dionex.Common.PhysicalUnits.Unit.NanoRIUPerHour;
                case Unit.KiloGramPerMeter3:            return Dionex.Common.PhysicalUnits.Unit.KiloGramPerMeter3;
                case Unit.GramPerMilliLiter:            return Dionex.Common.PhysicalUnits.Unit.GramPerMilliLiter;
                case Unit.Meter3PerSec2:                return Dionex.Common.PhysicalUnits.Unit.Meter3PerSec2;
                case Unit.MilliLiterPerMin2:            return Dionex.Common.PhysicalUnits.Unit.MilliLiterPerMin2;
                case Unit.RevolutionsPerMin:            return Dionex.Common.PhysicalUnits.Unit.RevolutionsPerMin;
                case Unit.MilliLiterPerHour:            return Dionex.Common.PhysicalUnits.Unit.MilliLiterPerHour;
                case Unit.Inch:                         return Dionex.Common.PhysicalUnits.Unit.Inch;
                case Unit.CentiMeter:                   return Dionex.Common.PhysicalUnits.Unit.CentiMeter;
                case Unit.FU:                           return Dionex.Common.PhysicalUnits.Unit.FU;
                case Unit.LU:                           return Dionex.Common.PhysicalUnits.Unit.LU;
                case Unit.Ohm:                          return Dionex.Common.PhysicalUnits.Unit.Ohm;
                case Unit.CentiMeterPerSec:             return Dionex.Common.PhysicalUnits.Unit.CentiMeterPerSec;
                case Unit.NanoLiter:                    return Dionex.Common.PhysicalUnits.Unit.NanoLiter;
                case Unit.NanoLiterPerMin:              return Dionex.Common.PhysicalUnits.Unit.NanoLiterPerMin;
                case Unit.NanoLiterPerSec:              return Dionex.Common.PhysicalUnits.Unit.NanoLiterPerSec;
                // The Alt members are distinct from their plain namesakes above, so LiterAlt
                // converts to LiterAlt and MilliLiterAltPerMin to MilliLiterAltPerMin, never to
                // Liter or MilliLiterPerMin.
                case Unit.LiterAlt:                     return Dionex.Common.PhysicalUnits.Unit.LiterAlt;
                case Unit.MilliLiterAlt:                return Dionex.Common.PhysicalUnits.Unit.MilliLiterAlt;
                case Unit.MicroLiterAlt:                return Dionex.Common.PhysicalUnits.Unit.MicroLiterAlt;
                case Unit.MicroLiterAltPerMin:          return Dionex.Common.PhysicalUnits.Unit.MicroLiterAltPerMin;
                case Unit.MicroLiterAltPerSec:          return Dionex.Common.PhysicalUnits.Unit.MicroLiterAltPerSec;
                case Unit.MilliLiterAltPerMin:          return Dionex.Common.PhysicalUnits.Unit.MilliLiterAltPerMin;
                case Unit.GramPerMilliLiterAlt:         return Dionex.Common.PhysicalUnits.Unit.GramPerMilliLiterAlt;
                case Unit.MilliLiterAltPerMin2:         return Dionex.Common.PhysicalUnits.Unit.MilliLiterAltPerMin2;
                case Unit.MilliLiterAltPerHour:         return Dionex.Common.PhysicalUnits.Unit.MilliLiterAltPerHour;
                case Unit.NanoLiterAlt:                 return Dionex.Common.PhysicalUnits.Unit.NanoLiterAlt;
                case Unit.NanoLiterAltPerMin:           return Dionex.Common.PhysicalUnits.Unit.NanoLiterAltPerMin;
                case Unit.NanoLiterAltPerSec:           return Dionex.Common.PhysicalUnits.Unit.NanoLiterAltPerSec;
                // Members with underscores or lower-case names, such as M_Degrees, mpz and
                // dc_signal, are matched by their exact spelling. Renaming one of them in either
                // enum stops this switch from compiling rather than silently changing the mapping.
                case Unit.M_Degrees:                    return Dionex.Common.PhysicalUnits.Unit.M_Degrees;
                case Unit.Nano_U:                       return Dionex.Common.PhysicalUnits.Unit.Nano_U;
                case Unit.Micro_U:                      return Dionex.Common.PhysicalUnits.Unit.Micro_U;
                case Unit.Micro_U_PerSec:               return Dionex.Common.PhysicalUnits.Unit.Micro_U_PerSec;
                case Unit.mpz:                          return Dionex.Common.PhysicalUnits.Unit.mpz;
                case Unit.dc_signal:                    return Dionex.Common.PhysicalUnits.Unit.dc_signal;
                case Unit.dc_slope:                     return Dionex.Common.PhysicalUnits.Unit.dc_slope;
                case Unit.dc_curve:                     return Dionex.Common.PhysicalUnits.Unit.dc_curve;
                case Unit.MilliVoltPerpH:               return Dionex.Common.PhysicalUnits.Unit.MilliVoltPerpH;
                case Unit.MicroLiterPerMin2:            return Dionex.Common.PhysicalUnits.Unit.MicroLiterPerMin2;
                case Unit.MicroLiterAltPerMin2:         return Dionex.Common.PhysicalUnits.Unit.MicroLiterAltPerMin2;
                case Unit.MilliAUPerVolt:               return Dionex.Common.PhysicalUnits.Unit.MilliAUPerVolt;
                case Unit.Day:                          return Dionex.Common.PhysicalUnits.Unit.Day;
                case Unit.Week:                         return Dionex.Common.PhysicalUnits.Unit.Week;
                case Unit.Degrees:                      return Dionex.Common.PhysicalUnits.Unit.Degrees;
                case Unit.MilliNormal:                  return Dionex.Common.PhysicalUnits.Unit.MilliNormal;
                case Unit.MicroSteps:                   return Dionex.Common.PhysicalUnits.Unit.MicroSteps;
                case Unit.CountsPerMicroSeconds:        return Dionex.Common.PhysicalUnits.Unit.CountsPerMicroSeconds;
                case Unit.MilliLiterPerStroke:          return Dionex.Common.PhysicalUnits.Unit.MilliLiterPerStroke;
                case Unit.MilliLiterAltPerStroke:       return Dionex.Common.PhysicalUnits.Unit.MilliLiterAltPerStroke;
                case Unit.PerGigaPascal:                return Dionex.Common.PhysicalUnits.Unit.PerGigaPascal;
                case Unit.MilliJoule:                   return Dionex.Common.PhysicalUnits.Unit.MilliJoule;
                case Unit.Joule:                        return Dionex.Common.PhysicalUnits.Unit.Joule;
                case Unit.KiloJoule:                    return Dionex.Common.PhysicalUnits.Unit.KiloJoule;
                case Unit.MegaJoule:                    return Dionex.Common.PhysicalUnits.Unit.MegaJoule;
                case Unit.RevolutionsPerSec:            return Dionex.Common.PhysicalUnits.Unit.RevolutionsPerSec;
                case Unit.DegreesPerHour:               return Dionex.Common.PhysicalUnits.Unit.DegreesPerHour;
                case Unit.DegreesPerSec:                return Dionex.Common.PhysicalUnits.Unit.DegreesPerSec;
                case Unit.Micro_S_PerHour:              return Dionex.Common.PhysicalUnits.Unit.Micro_S_PerHour;
                case Unit.Micro_S_PerSec:               return Dionex.Common.PhysicalUnits.Unit.Micro_S_PerSec;
                case Unit.Micro_M_PerSec:               return Dionex.Common.PhysicalUnits.Unit.Micro_M_PerSec;
                case Unit.PerHour:                      return Dionex.Common.PhysicalUnits.Unit.PerHour;
                case Unit.PerSec:                       return Dionex.Common.PhysicalUnits.Unit.PerSec;
                case Unit.Log_LU:                       return Dionex.Common.PhysicalUnits.Unit.Log_LU;
                case Unit.Log_AU:                       return Dionex.Common.PhysicalUnits.Unit.Log_AU;
                case Unit.DropsPerHour:                 return Dionex.Common.PhysicalUnits.Unit.DropsPerHour;
                case Unit.KelvinMinute:                 return Dionex.Common.PhysicalUnits.Unit.KelvinMinute;
                case Unit.LU_PerSec:                    return Dionex.Common.PhysicalUnits.Unit.LU_PerSec;
                case Unit.PsiPerSec:                    return Dionex.Common.PhysicalUnits.Unit.PsiPerSec;
                case Unit.TR:                           return Dionex.Common.PhysicalUnits.Unit.TR;
                case Unit.WattMinute:                   return Dionex.Common.PhysicalUnits.Unit.WattMinute;
                case Unit.WattPerKelvinSec:             return Dionex.Common.PhysicalUnits.Unit.WattPerKelvinSec;
                case Unit.WattPerKelvin:                return Dionex.Common.PhysicalUnits.Unit.WattPerKelvin;
                case Unit.BarPerMinute:                 return Dionex.Common.PhysicalUnits.Unit.BarPerMinute;
                case Unit.BarPerSec:                    return Dionex.Common.PhysicalUnits.Unit.BarPerSec;
                case Unit.CountsPerHour:                return Dionex.Common.PhysicalUnits.Unit.CountsPerHour;
                // Cts and CtsPerMicrosec are members in their own right, separate from Counts and
                // CountsPerMicroSeconds above, and they map to their own counterparts.
                case Unit.Cts:                          return Dionex.Common.PhysicalUnits.Unit.Cts;
                case Unit.CtsPerMicrosec:               return Dionex.Common.PhysicalUnits.Unit.CtsPerMicrosec;
                case Unit.MilliAuPerHour:               return Dionex.Common.PhysicalUnits.Unit.MilliAuPerHour;
                case Unit.MilliAuPerSec:                return Dionex.Common.PhysicalUnits.Unit.MilliAuPerSec;
                case Unit.MeqPerCol:                    return Dionex.Common.PhysicalUnits.Unit.MeqPerCol;
                case Unit.NanoRiuPerSec:                return Dionex.Common.PhysicalUnits.Unit.NanoRiuPerSec;
                case Unit.NanoLiterPerBar:              return Dionex.Common.PhysicalUnits.Unit.NanoLiterPerBar;
                case Unit.MilliCoulomb:                 return Dionex.Common.PhysicalUnits.Unit.MilliCoulomb;
                case Unit.DegreesPerMinute:             return Dionex.Common.PhysicalUnits.Unit.DegreesPerMinute;
                case Unit.Atm:                          return Dionex.Common.PhysicalUnits.Unit.Atm;
                case Unit.KiloOhm:                      return Dionex.Common.PhysicalUnits.Unit.KiloOhm;
                case Unit.PerCentimeter:                return Dionex.Common.PhysicalUnits.Unit.PerCentimeter;
                case Unit.MilliSiemensPerCentimeter:    return Dionex.Common.PhysicalUnits.Unit.MilliSiemensPerCentimeter;
                case Unit.Steps:                        return Dionex.Common.PhysicalUnits.Unit.Steps;
                case Unit.KelvinPerMinute:              return Dionex.Common.PhysicalUnits.Unit.KelvinPerMinute;
                case Unit.PsiPerMinute:                 return Dionex.Common.PhysicalUnits.Unit.PsiPerMinute;
                case Unit.MillimeterMercury:            return Dionex.Common.PhysicalUnits.Unit.MillimeterMercury;
                case Unit.Centimeter3:                  return Dionex.Common.PhysicalUnits.Unit.Centimeter3;
                case Unit.LiterPerMin:                  return Dionex.Common.PhysicalUnits.Unit.LiterPerMin;
                case Unit.LiterAltPerMin:               return Dionex.Common.PhysicalUnits.Unit.LiterAltPerMin;
                case Unit.SecondAlt:                    return Dionex.Common.PhysicalUnits.Unit.SecondAlt;
                case Unit.MicroNormal:                  return Dionex.Common.PhysicalUnits.Unit.MicroNormal;
                case Unit.Normal:                       return Dionex.Common.PhysicalUnits.Unit.Normal;
                case Unit.Equivalents:                  return Dionex.Common.PhysicalUnits.Unit.Equivalents;
                case Unit.MilliEquivalents:             return Dionex.Common.PhysicalUnits.Unit.MilliEquivalents;
                case Unit.MicroEquivalents:             return Dionex.Common.PhysicalUnits.Unit.MicroEquivalents;
                case Unit.KiloCountsPerSecond:          return Dionex.Common.PhysicalUnits.Unit.KiloCountsPerSecond;
                case Unit.MegaCountsPerSecond:          return Dionex.Common.PhysicalUnits.Unit.MegaCountsPerSecond;
                // Any value not listed ends here. This includes an integer cast to Unit that names
                // no member.
                default:
                    // The exception is given the parameter name "unit" and is not swallowed, so no
                    // unlisted unit turns silently into Unknown.
                    throw new ArgumentOutOfRangeException("unit");
            }
        }

        /// <summary>
        /// Gets the matching SDK wrapper unit type.
        /// </summary>
        public static Unit GetSdkWrapper(this Dionex.Common.PhysicalUnits.Unit unit)
        {
            // This is the reverse of GetAdaptee above, and each library unit is matched to the SDK
            // member of the same name. Because both switches list the same pairs, converting an
            // SDK unit to the library and back returns the member you started with. For example,
            // Unit.MilliLiterPerMin goes to PhysicalUnits.Unit.MilliLiterPerMin and comes back as
            // Unit.MilliLiterPerMin.
            switch (unit)
            {
                case Dionex.Common.PhysicalUnits.Unit.Unknown:                      return Unit.Unknown;
                case Dionex.Common.PhysicalUnits.Unit.Kelvin:                       return Unit.Kelvin;
                case Dionex.Common.PhysicalUnits.Unit.Celsius:                      return Unit.Celsius;
                case Dionex.Common.PhysicalUnits.Unit.Fahrenheit:                   return Unit.Fahrenheit;
                case Dionex.Common.PhysicalUnits.Unit.Meter3:                       return Unit.Meter3;
                case Dionex.Common.PhysicalUnits.Unit.Liter:                        return Unit.Liter;
                case Dionex.Common.PhysicalUnits.Unit.MilliLiter:                   return Unit.MilliLiter;
                case Dionex.Common.PhysicalUnits.Unit.MicroLiter:                   return Unit.MicroLiter;
                case Dionex.Common.PhysicalUnits.Unit.Meter3PerSec:                 return Unit.Meter3PerSec;
                case Dionex.Common.PhysicalUnits.Unit.MicroLiterPerMin:             return Unit.MicroLiterPerMin;
                case Dionex.Common.PhysicalUnits.Unit.MicroLiterPerSec:             return Unit.MicroLiterPerSec;
                case Dionex.Common.PhysicalUnits.Unit.MilliLiterPerMin:             return Unit.MilliLiterPerMin;
                case Dionex.Common.PhysicalUnits.Unit.Hour:                         return Unit.Hour;
                case Dionex.Common.PhysicalUnits.Unit.Minute:                       return Unit.Minute;
                case Dionex.Common.PhysicalUnits.Unit.Second:                       return Unit.Second;
                case Dionex.Common.PhysicalUnits.Unit.MilliSecond:                  return Unit.MilliSecond;
                case Dionex.Common.PhysicalUnits.Unit.MicroSecond:                  return Unit.MicroSecond;
                case Dionex.Common.PhysicalUnits.Unit.MeterPerSec:                  return Unit.MeterPerSec;
                case Dionex.Common.PhysicalUnits.Unit.MilliMeterPerSec:             return Unit.MilliMeterPerSec;
                case Dionex.Common.PhysicalUnits.Unit.Ampere:                       return Unit.Ampere;
                case Dionex.Common.PhysicalUnits.Unit.MilliAmpere:                  return Unit.MilliAmpere;
                case Dionex.Common.PhysicalUnits.Unit.MicroAmpere:                  return Unit.MicroAmpere;
                case Dionex.Common.PhysicalUnits.Unit.NanoAmpere:                   return Unit.NanoAmpere;
                case Dionex.Common.PhysicalUnits.Unit.PicoAmpere:                   return Unit.PicoAmpere;
                case Dionex.Common.PhysicalUnits.Unit.Siemens:                      return Unit.Siemens;
                case Dionex.Common.PhysicalUnits.Unit.MilliSiemens:                 return Unit.MilliSiemens;
                case Dionex.Common.PhysicalUnits.Unit.MicroSiemens:                 return Unit.MicroSiemens;
                case Dionex.Common.PhysicalUnits.Unit.NanoSiemens:                  return Unit.NanoSiemens;
                case Dionex.Common.PhysicalUnits.Unit.Coulomb:                      return Unit.Coulomb;
                case Dionex.Common.PhysicalUnits.Unit.MicroCoulomb:                 return Unit.MicroCoulomb;
                case Dionex.Common.PhysicalUnits.Unit.NanoCoulomb:                  return Unit.NanoCoulomb;
                case Dionex.Common.PhysicalUnits.Unit.PerKelvin:                    return Unit.PerKelvin;
                case Dionex.Common.PhysicalUnits.Unit.PercentPerCelsius:            return Unit.PercentPerCelsius;
                case Dionex.Common.PhysicalUnits.Unit.Meter:                        return Unit.Meter;
                case Dionex.Common.PhysicalUnits.Unit.MilliMeter:                   return Unit.MilliMeter;
                case Dionex.Common.PhysicalUnits.Unit.MicroMeter:                   return Unit.MicroMeter;
                case Dionex.Common.PhysicalUnits.Unit.NanoMeter:                    return Unit.NanoMeter;
                case Dionex.Common.PhysicalUnits.Unit.Angstroem:                    return Unit.Angstroem;
                case Dionex.Common.PhysicalUnits.Unit.Counts:                       return Unit.Counts;
                case Dionex.Common.PhysicalUnits.Unit.CountsPerSec:                 return Unit.CountsPerSec;
                case Dionex.Common.PhysicalUnits.Unit.RIU:                          return Unit.RIU;
                case Dionex.Common.PhysicalUnits.Unit.MicroRIU:                     return Unit.MicroRIU;
                case Dionex.Common.PhysicalUnits.Unit.NanoRIU:                      return Unit.NanoRIU;
                case Dionex.Common.PhysicalUnits.Unit.RIUPerVolt:                   return Unit.RIUPerVolt;
                case Dionex.Common.PhysicalUnits.Unit.MicroRIUPerVolt:              return Unit.MicroRIUPerVolt;
                case Dionex.Common.PhysicalUnits.Unit.Pascal:                       return Unit.Pascal;
                case Dionex.Common.PhysicalUnits.Unit.KiloPascal:                   return Unit.KiloPascal;
                case Dionex.Common.PhysicalUnits.Unit.Bar:                          return Unit.Bar;
                case Dionex.Common.PhysicalUnits.Unit.MegaPascal:                   return Unit.MegaPascal;
                case Dionex.Common.PhysicalUnits.Unit.Psi:                          return Unit.Psi;
                // None maps to None and Unknown to Unknown, as in the forward switch, so the two
                // stay distinguishable after a round trip.
                case Dionex.Common.PhysicalUnits.Unit.None:                         return Unit.None;
                case Dionex.Common.PhysicalUnits.Unit.Percent:                      return Unit.Percent;
                case Dionex.Common.PhysicalUnits.Unit.PerPascal:                    return Unit.PerPascal;
                case Dionex.Common.PhysicalUnits.Unit.PerMegaBar:                   return Unit.PerMegaBar;
                case Dionex.Common.PhysicalUnits.Unit.Hertz:                        return Unit.Hertz;
                case Dionex.Common.PhysicalUnits.Unit.KiloHertz:                    return Unit.KiloHertz;
                case Dionex.Common.PhysicalUnits.Unit.MegaHertz:                    return Unit.MegaHertz;
                case Dionex.Common.PhysicalUnits.Unit.Volt:                         return Unit.Volt;
                case Dionex.Common.PhysicalUnits.Unit.MilliVolt:                    return Unit.MilliVolt;
                case Dionex.Common.PhysicalUnits.Unit.MicroVolt:                    return Unit.MicroVolt;
                case Dionex.Common.PhysicalUnits.Unit.Watt:                         return Unit.Watt;
                case Dionex.Common.PhysicalUnits.Unit.AU:                           return Unit.AU;
                case Dionex.Common.PhysicalUnits.Unit.MilliAU:                      return Unit.MilliAU;
                case Dionex.Common.PhysicalUnits.Unit.MicroAU:                      return Unit.MicroAU;
                case Dionex.Common.PhysicalUnits.Unit.KiloGram:                     return Unit.KiloGram;
                case Dionex.Common.PhysicalUnits.Unit.Gram:                         return Unit.Gram;
                case Dionex.Common.PhysicalUnits.Unit.AtomicMass:                   return Unit.AtomicMass;
                case Dionex.Common.PhysicalUnits.Unit.MolPerMeter3:                 return Unit.MolPerMeter3;
                case Dionex.Common.PhysicalUnits.Unit.MilliMolar:                   return Unit.MilliMolar;
                case Dionex.Common.PhysicalUnits.Unit.RIUPerSec:                    return Unit.RIUPerSec;
                case Dionex.Common.PhysicalUnits.Unit.NanoRIUPerHour:               return Unit.NanoRIUPerHour;
                case Dionex.Common.PhysicalUnits.Unit.KiloGramPerMeter3:            return Unit.KiloGramPerMeter3;
                case Dionex.Common.PhysicalUnits.Unit.GramPerMilliLiter:            return Unit.GramPerMilliLiter;
                case Dionex.Common.PhysicalUnits.Unit.Meter3PerSec2:                return Unit.Meter3PerSec2;
                case Dionex.Common.PhysicalUnits.Unit.MilliLiterPerMin2:            return Unit.MilliLiterPerMin2;
                case Dionex.Common.PhysicalUnits.Unit.RevolutionsPerMin:            return Unit.RevolutionsPerMin;
                case Dionex.Common.PhysicalUnits.Unit.MilliLiterPerHour:            return Unit.MilliLiterPerHour;
                case Dionex.Common.PhysicalUnits.Unit.Inch:                         return Unit.Inch;
                case Dionex.Common.PhysicalUnits.Unit.CentiMeter:                   return Unit.CentiMeter;
                case Dionex.Common.PhysicalUnits.Unit.FU:                           return Unit.FU;
                case Dionex.Common.PhysicalUnits.Unit.LU:                           return Unit.LU;
                case Dionex.Common.PhysicalUnits.Unit.Ohm:                          return Unit.Ohm;
                case Dionex.Common.PhysicalUnits.Unit.CentiMeterPerSec:             return Unit.CentiMeterPerSec;
                case Dionex.Common.PhysicalUnits.Unit.NanoLiter:                    return Unit.NanoLiter;
                case Dionex.Common.PhysicalUnits.Unit.NanoLiterPerMin:              return Unit.NanoLiterPerMin;
                case Dionex.Common.PhysicalUnits.Unit.NanoLiterPerSec:              return Unit.NanoLiterPerSec;
                case Dionex.Common.PhysicalUnits.Unit.LiterAlt:                     return Unit.LiterAlt;
                case Dionex.Common.PhysicalUnits.Unit.MilliLiterAlt:                return Unit.MilliLiterAlt;
                case Dionex.Common.PhysicalUnits.Unit.MicroLiterAlt:                return Unit.MicroLiterAlt;
                case Dionex.Common.PhysicalUnits.Unit.MicroLiterAltPerMin:          return Unit.MicroLiterAltPerMin;
                case Dionex.Common.PhysicalUnits.Unit.MicroLiterAltPerSec:          return Unit.MicroLiterAltPerSec;
                case Dionex.Common.PhysicalUnits.Unit.MilliLiterAltPerMin:          return Unit.MilliLiterAltPerMin;
                case Dionex.Common.PhysicalUnits.Unit.GramPerMilliLiterAlt:         return Unit.GramPerMilliLiterAlt;
                case Dionex.Common.PhysicalUnits.Unit.MilliLiterAltPerMin2:         return Unit.MilliLiterAltPerMin2;
                case Dionex.Common.PhysicalUnits.Unit.MilliLiterAltPerHour:         return Unit.MilliLiterAltPerHour;
                case Dionex.Common.PhysicalUnits.Unit.NanoLiterAlt:                 return Unit.NanoLiterAlt;
                case Dionex.Common.PhysicalUnits.Unit.NanoLiterAltPerMin:           return Unit.NanoLiterAltPerMin;
                case Dionex.Common.PhysicalUnits.Unit.NanoLiterAltPerSec:           return Unit.NanoLiterAltPerSec;
                // The odd-looking member names are matched exactly as spelled on both sides. They
                // are not treated as aliases of similar units such as Degrees or Micro_S_PerSec.
                case Dionex.Common.PhysicalUnits.Unit.M_Degrees:                    return Unit.M_Degrees;
                case Dionex.Common.PhysicalUnits.Unit.Nano_U:                       return Unit.Nano_U;
                case Dionex.Common.PhysicalUnits.Unit.Micro_U:                      return Unit.Micro_U;
                case Dionex.Common.PhysicalUnits.Unit.Micro_U_PerSec:               return Unit.Micro_U_PerSec;
                case Dionex.Common.PhysicalUnits.Unit.mpz:                          return Unit.mpz;
                case Dionex.Common.PhysicalUnits.Unit.dc_signal:                    return Unit.dc_signal;
                case Dionex.Common.PhysicalUnits.Unit.dc_slope:                     return Unit.dc_slope;
                case Dionex.Common.PhysicalUnits.Unit.dc_curve:                     return Unit.dc_curve;
                case Dionex.Common.PhysicalUnits.Unit.MilliVoltPerpH:               return Unit.MilliVoltPerpH;
                case Dionex.Common.PhysicalUnits.Unit.MicroLiterPerMin2:            return Unit.MicroLiterPerMin2;
                case Dionex.Common.PhysicalUnits.Unit.MicroLiterAltPerMin2:         return Unit.MicroLiterAltPerMin2;
                case Dionex.Common.PhysicalUnits.Unit.MilliAUPerVolt:               return Unit.MilliAUPerVolt;
                case Dionex.Common.PhysicalUnits.Unit.Day:                          return Unit.Day;
                case Dionex.Common.PhysicalUnits.Unit.Week:                         return Unit.Week;
                case Dionex.Common.PhysicalUnits.Unit.Degrees:                      return Unit.Degrees;
                case Dionex.Common.PhysicalUnits.Unit.MilliNormal:                  return Unit.MilliNormal;
                case Dionex.Common.PhysicalUnits.Unit.MicroSteps:                   return Unit.MicroSteps;
                case Dionex.Common.PhysicalUnits.Unit.CountsPerMicroSeconds:        return Unit.CountsPerMicroSeconds;
                case Dionex.Common.PhysicalUnits.Unit.MilliLiterPerStroke:          return Unit.MilliLiterPerStroke;
                case Dionex.Common.PhysicalUnits.Unit.MilliLiterAltPerStroke:       return Unit.MilliLiterAltPerStroke;
                case Dionex.Common.PhysicalUnits.Unit.PerGigaPascal:                return Unit.PerGigaPascal;
                case Dionex.Common.PhysicalUnits.Unit.MilliJoule:                   return Unit.MilliJoule;
                case Dionex.Common.PhysicalUnits.Unit.Joule:                        return Unit.Joule;
                case Dionex.Common.PhysicalUnits.Unit.KiloJoule:                    return Unit.KiloJoule;
                case Dionex.Common.PhysicalUnits.Unit.MegaJoule:                    return Unit.MegaJoule;
                case Dionex.Common.PhysicalUnits.Unit.RevolutionsPerSec:            return Unit.RevolutionsPerSec;
                case Dionex.Common.PhysicalUnits.Unit.DegreesPerHour:               return Unit.DegreesPerHour;
                case Dionex.Common.PhysicalUnits.Unit.DegreesPerSec:                return Unit.DegreesPerSec;
                case Dionex.Common.PhysicalUnits.Unit.Micro_S_PerHour:              return Unit.Micro_S_PerHour;
                case Dionex.Common.PhysicalUnits.Unit.Micro_S_PerSec:               return Unit.Micro_S_PerSec;
                case Dionex.Common.PhysicalUnits.Unit.Micro_M_PerSec:               return Unit.Micro_M_PerSec;
                case Dionex.Common.PhysicalUnits.Unit.PerHour:                      return Unit.PerHour;
                case Dionex.Common.PhysicalUnits.Unit.PerSec:                       return Unit.PerSec;
                case Dionex.Common.PhysicalUnits.Unit.Log_LU:                       return Unit.Log_LU;
                case Dionex.Common.PhysicalUnits.Unit.Log_AU:                       return Unit.Log_AU;
                case Dionex.Common.PhysicalUnits.Unit.DropsPerHour:                 return Unit.DropsPerHour;
                case Dionex.Common.PhysicalUnits.Unit.KelvinMinute:                 return Unit.KelvinMinute;
                case Dionex.Common.PhysicalUnits.Unit.LU_PerSec:                    return Unit.LU_PerSec;
                case Dionex.Common.PhysicalUnits.Unit.PsiPerSec:                    return Unit.PsiPerSec;
                case Dionex.Common.PhysicalUnits.Unit.TR:                           return Unit.TR;
                case Dionex.Common.PhysicalUnits.Unit.WattMinute:                   return Unit.WattMinute;
                case Dionex.Common.PhysicalUnits.Unit.WattPerKelvinSec:             return Unit.WattPerKelvinSec;
                case Dionex.Common.PhysicalUnits.Unit.WattPerKelvin:                return Unit.WattPerKelvin;
                case Dionex.Common.PhysicalUnits.Unit.BarPerMinute:                 return Unit.BarPerMinute;
                case Dionex.Common.PhysicalUnits.Unit.BarPerSec:                    return Unit.BarPerSec;
                case Dionex.Common.PhysicalUnits.Unit.CountsPerHour:                return Unit.CountsPerHour;
                case Dionex.Common.PhysicalUnits.Unit.Cts:                          return Unit.Cts;
                case Dionex.Common.PhysicalUnits.Unit.CtsPerMicrosec:               return Unit.CtsPerMicrosec;
                case Dionex.Common.PhysicalUnits.Unit.MilliAuPerHour:               return Unit.MilliAuPerHour;
                case Dionex.Common.PhysicalUnits.Unit.MilliAuPerSec:                return Unit.MilliAuPerSec;
                case Dionex.Common.PhysicalUnits.Unit.MeqPerCol:                    return Unit.MeqPerCol;
                case Dionex.Common.PhysicalUnits.Unit.NanoRiuPerSec:                return Unit.NanoRiuPerSec;
                case Dionex.Common.PhysicalUnits.Unit.NanoLiterPerBar:              return Unit.NanoLiterPerBar;
                case Dionex.Common.PhysicalUnits.Unit.MilliCoulomb:                 return Unit.MilliCoulomb;
                case Dionex.Common.PhysicalUnits.Unit.DegreesPerMinute:             return Unit.DegreesPerMinute;
                case Dionex.Common.PhysicalUnits.Unit.Atm:                          return Unit.Atm;
                case Dionex.Common.PhysicalUnits.Unit.KiloOhm:                      return Unit.KiloOhm;
                case Dionex.Common.PhysicalUnits.Unit.PerCentimeter:                return Unit.PerCentimeter;
                case Dionex.Common.PhysicalUnits.Unit.MilliSiemensPerCentimeter:    return Unit.MilliSiemensPerCentimeter;
                case Dionex.Common.PhysicalUnits.Unit.Steps:                        return Unit.Steps;
                case Dionex.Common.PhysicalUnits.Unit.KelvinPerMinute:              return Unit.KelvinPerMinute;
                case Dionex.Common.PhysicalUnits.Unit.PsiPerMinute:                 return Unit.PsiPerMinute;
                case Dionex.Common.PhysicalUnits.Unit.MillimeterMercury:            return Unit.MillimeterMercury;
                case Dionex.Common.PhysicalUnits.Unit.Centimeter3:                  return Unit.Centimeter3;
                case Dionex.Common.PhysicalUnits.Unit.LiterPerMin:                  return Unit.LiterPerMin;
                case Dionex.Common.PhysicalUnits.Unit.LiterAltPerMin:               return Unit.LiterAltPerMin;
                case Dionex.Common.PhysicalUnits.Unit.SecondAlt:                    return Unit.SecondAlt;
                case Dionex.Common.PhysicalUnits.Unit.MicroNormal:                  return Unit.MicroNormal;
                case Dionex.Common.PhysicalUnits.Unit.Normal:                       return Unit.Normal;
                case Dionex.Common.PhysicalUnits.Unit.Equivalents:                  return Unit.Equivalents;
                case Dionex.Common.PhysicalUnits.Unit.MilliEquivalents:             return Unit.MilliEquivalents;
                case Dionex.Common.PhysicalUnits.Unit.MicroEquivalents:             return Unit.MicroEquivalents;
                case Dionex.Common.PhysicalUnits.Unit.KiloCountsPerSecond:          return Unit.KiloCountsPerSecond;
                case Dionex.Common.PhysicalUnits.Unit.MegaCountsPerSecond:          return Unit.MegaCountsPerSecond;
                // A library unit that this switch does not list throws here instead of falling
                // back to Unit.Unknown. The parse-error mapping below falls back to an Unknown
                // value instead of throwing.
                default:
                    throw new ArgumentOutOfRangeException("unit");
            }
        }

        /// <summary>
        /// Gets the description of a field.
        /// </summary>
        public static string GetDescription(this Dionex.Chromeleon.Data.ICustomField field)
        {
            // Builds the text to strip from the field's long name: an underscore followed by the
            // mapping name. For a field whose MappingName is Weight, the text is _Weight.
            var description = string.Format("_{0}", field.MappingName);
            // String.Replace removes every occurrence, not only a trailing one. With LongName
            // Sample_Weight and MappingName Weight the result is Sample, and a long name that does
            // not contain the text comes back unchanged. A null LongName throws
            // NullReferenceException here.
            return field.LongName.Replace(description, string.Empty);
        }
        
        /// <summary>
        /// Converts a CM validation error into a SDK validation error.
        /// </summary>
        public static ValidationError GetSdkWrapper(this ParseError error)
        {
            // Translates a parser result from the Chromeleon data types into the SDK's
            // ValidationError. Most names carry over unchanged, but ValueOutOfRange becomes
            // OutOfRange and IncompatibleUnit becomes UnitNotConvertible.
            switch (error)
            {
                // NoError maps to ValidationError.None, so a successful parse is expressed through
                // the same enum rather than a separate flag.
                case ParseError.NoError:
                    return ValidationError.None;

                // EmptyString and NullValue remain distinct values, so callers can tell an empty
                // input from a null one.
                case ParseError.EmptyString:
                    return ValidationError.EmptyString;

                case ParseError.NullValue:
                    return ValidationError.NullValue;

                case ParseError.ValueOutOfRange:
                    return ValidationError.OutOfRange;

                case ParseError.TooManyDigits:
                    return ValidationError.TooManyDigits;

                // UnknownUnit keeps its name. It is separate from UnitNotConvertible below, which
                // covers a unit that was recognised but could not be used.
                case ParseError.UnknownUnit:
                    return ValidationError.UnknownUnit;

                case ParseError.IncompatibleUnit:
                    return ValidationError.UnitNotConvertible;

                // Any other ParseError value falls back to ValidationError.Unknown instead of
                // throwing, so every parser result yields some ValidationError.
                default:
                    return ValidationError.Unknown;
            }
        }

        /// <summary>
        /// Gets the adaptee ChromeleonTypeNumeric of a SDK ITypeNumeric.
        /// </summary>
        public static ITypeNumeric GetAdaptee(this Interfaces.Types.ITypeNumeric typeNumeric)
        {
            // Unwraps an SDK numeric type by casting it to the concrete AdapterItem<ITypeNumeric>
            // that wraps the library type. The as cast gives null both for a null argument and for
            // any other implementation of the SDK interface.
            var typeNumericAdapter = typeNumeric as AdapterItem<ITypeNumeric>;
            if (typeNumericAdapter == null)
            {
                // Both of those cases surface as SdkException carrying Resources.InternalError,
                // rather than as NullReferenceException or InvalidCastException.
                throw new SdkException(Resources.InternalError);
            }
            return typeNumericAdapter.Adaptee;
        }

        /// <summary>
        /// Gets the adaptee ChromeleonTypeString of a SDK ITypeString.
        /// </summary>
        public static ITypeString GetAdaptee(this Interfaces.Types.ITypeString typeString)
        {
            // This is the same unwrapping as the numeric overload, applied to string types. Only
            // an AdapterItem<ITypeString> passes; null or any other implementation throws
            // SdkException.
            var typeStringAdapter = typeString as AdapterItem<ITypeString>;
            if (typeStringAdapter == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            return typeStringAdapter.Adaptee;
        }

        /// <summary>
        /// Gets the adaptee ChromeleonTypeDateTime of a SDK ITypeDateTime.
        /// </summary>
        public static ITypeDateTime GetAdaptee(this Interfaces.Types.ITypeDateTime typeDateTime)
        {
            // This is the DateTime counterpart of the two overloads above. The compiler picks
            // among the three GetAdaptee overloads by the static SDK interface type of the
            // argument.
            var typeDateTimeAdapter = typeDateTime as AdapterItem<ITypeDateTime>;
            if (typeDateTimeAdapter == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            return typeDateTimeAdapter.Adaptee;
        }

        /// <summary>
        /// Generates a FieldDefinition.
        /// </summary>
        public static IFieldDefinition GenerateAdapter(this Dionex.Chromeleon.Data.ICustomField field)
        {
            // Chooses the SDK field-definition wrapper from the runtime kind of the field's
            // TypeDefinition. The checks run numeric, then string, then DateTime, so a type object
            // that implements more than one of these interfaces becomes a NumericFieldDefinition.
            IFieldDefinition adapter;
            // The is test is false for a null TypeDefinition, so a field without one falls through
            // every branch to the exception. A null field itself throws NullReferenceException on
            // this property access.
            if (field.TypeDefinition is ITypeNumeric)
            {                
                // Numeric.
                adapter = new NumericFieldDefinition(field);
            }
            else if (field.TypeDefinition is ITypeString)
            {
                // String.
                adapter = new StringFieldDefinition(field);
            }
            else if (field.TypeDefinition is ITypeDateTime)
            {
                // DateTime
                adapter = new DateTimeFieldDefinition(field);
            }
            else
            {
                // A TypeDefinition of any other kind is reported as an internal SDK error. Every
                // branch that does not throw assigns a newly constructed wrapper, so this method
                // never returns null.
                throw new SdkException(Resources.InternalError);
            }
            return adapter;
        }

        /// <summary>
        /// Gets the value item type of the object which owns the field.
        /// </summary>
        public static Type GetValueItemType(this FieldDefinitionContext context)
        {            
            // Maps the owner context of a field definition to the SDK interface of the object that
            // carries the field's value. For Injection, Sequence and Component it is the inverse
            // of TryGetFieldDefinitionContext below.
            switch (context)
            {
                // typeof yields the interface's Type object itself. TryGetFieldDefinitionContext
                // compares against that same object with ==, which is what makes the two methods
                // reverse each other.
                case FieldDefinitionContext.Injection:
                    return typeof(IInjection);

                case FieldDefinitionContext.Sequence:
                    return typeof(ISequence);

                case FieldDefinitionContext.Component:
                    return typeof(IComponent);

                // Global has no owning item type, so the method returns null.
                // TryGetFieldDefinitionContext turns null back into Global, keeping the round trip
                // consistent for this case as well.
                case FieldDefinitionContext.Global:
                    return null;

                // Any other context throws ArgumentOutOfRangeException. That includes
                // FieldDefinitionContext.Unknown, which TryGetFieldDefinitionContext can return,
                // so the round trip holds only for the four mapped contexts.
                default:
                    throw new ArgumentOutOfRangeException("context");
            }
        }

        /// <summary>
        /// Reverse of GetValueItemType: compares the given type against the three owner interfaces
        /// and returns Unknown when none matches. Unlike GetValueItemType, it has no throwing
        /// branch.
        /// </summary>
        public static FieldDefinitionContext TryGetFieldDefinitionContext(this Type type)
        {
            // A null type maps to Global, matching the null that GetValueItemType returns for
            // Global.
            if (type == null)
            {
                return FieldDefinitionContext.Global;
            }
            // The == comparison on Type is exact. A class that implements IInjection, or an
            // interface derived from it, does not match; only typeof(IInjection) itself does.
            if (type == typeof(IInjection))
            {
                return FieldDefinitionContext.Injection;
            }
            // The tests are independent exact comparisons, so their order does not affect the
            // result.
            if (type == typeof(ISequence))
            {
                return FieldDefinitionContext.Sequence;
            }
            if (type == typeof(IComponent))
            {
                return FieldDefinitionContext.Component;
            }
            
            // Unrecognised types give Unknown rather than an exception. Callers must check for
            // Unknown before passing the result to GetValueItemType, which throws on it.
            return FieldDefinitionContext.Unknown;
        }

        /// <summary>
        /// Updates a std type.
        /// </summary>
        public static void UpdateType(string name, IType cmGlobalType, IFieldDefinition sdkCustomFieldDefinition, IEnumerable<ICustomField> affectedCustomFields, UpdateFieldDefintionResult result)
        {
            // Is the original typed (read only) defintion numeric?
            if (cmGlobalType is ITypeNumeric)
            {
                // Applies a changed global type to an SDK field definition and every custom field
                // in affectedCustomFields. The branches test the new Chromeleon type as numeric,
                // then string, then DateTime. In each branch the SDK definition must be the
                // matching kind and its CmType must implement the internal ITypeAdapter before the
                // private routine runs. The is test above guarantees that this cast succeeds.
                var typeNumeric = (ITypeNumeric)cmGlobalType;

                // Verify SDK type.
                var sdkFieldDefinitionNumeric = sdkCustomFieldDefinition as INumericFieldDefinition;
                // A definition of a different kind, such as a string definition receiving a
                // numeric type, is recorded as CustomFieldUpdateDifferentType. The method then
                // returns before anything is validated or changed.
                if (sdkFieldDefinitionNumeric == null)
                {
                    result.SetError(Resources.CustomFieldUpdateDifferentType);
                    return;
                }

                // Does the SDK type implement the internal adapter?
                var typeAdapter = sdkFieldDefinitionNumeric.CmType as ITypeAdapter;
                // A CmType that is not an ITypeAdapter cannot receive the new type. This case
                // throws instead of being recorded on result, so the caller sees an exception
                // rather than an error entry.
                if (typeAdapter == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                // All affected fields are passed together so that the routine can validate every
                // one of them before it changes any of them.
                UpdateTypeNumeric(typeNumeric, typeAdapter, affectedCustomFields, result);
                // Returning here stops the later is tests from running. Exactly one routine
                // handles the type, even if the object implements several of the interfaces.
                return;
            }

            // Is the original typed (read only) defintion string?
            if (cmGlobalType is ITypeString)
            {
                // The string branch is reached only when the type is not numeric. It follows the
                // same steps: a kind check against IStringFieldDefinition, then the adapter check,
                // then UpdateTypeString.
                var typeString = (ITypeString)cmGlobalType;

                // Verify SDK type.
                var sdkFieldDefinitionString = sdkCustomFieldDefinition as IStringFieldDefinition;
                // Here too the error goes on result and nothing is touched. Both the adapter's
                // type and the field values keep their earlier state.
                if (sdkFieldDefinitionString == null)
                {
                    result.SetError(Resources.CustomFieldUpdateDifferentType);
                    return;
                }

                // Does the SDK type implement the internal adapter?
                var typeAdapter = sdkFieldDefinitionString.CmType as ITypeAdapter;
                if (typeAdapter == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                // The set of fields is passed on unfiltered. UpdateTypeString casts each element
                // to StringCustomField and throws InvalidCastException on any other class.
                UpdateTypeString(typeString, typeAdapter, affectedCustomFields, result);
                return;
            }

            // Is the original typed (read only) defintion DateTime?
            if (cmGlobalType is ITypeDateTime)
            {
                // The DateTime branch is reached only when the type is neither numeric nor string.
                var typeDateTime = (ITypeDateTime)cmGlobalType;

                // Verify SDK type.
                var sdkFieldDefinitionDateTime = sdkCustomFieldDefinition as IDateTimeFieldDefinition;
                if (sdkFieldDefinitionDateTime == null)
                {
                    result.SetError(Resources.CustomFieldUpdateDifferentType);
                    return;
                }

                // Does the SDK type implement the internal adapter?
                var typeAdapter = sdkFieldDefinitionDateTime.CmType as ITypeAdapter;
                if (typeAdapter == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                // As in the other branches, the affected fields go through unchanged.
                // UpdateTypeDateTime casts each one to DateTimeCustomField, and a mismatched class
                // throws there before any validation.
                UpdateTypeDateTime(typeDateTime, typeAdapter, affectedCustomFields, result);
                return;
            }

            // Type not supported.
            result.SetError(Resources.CustomFieldTypeNotSupported);
            // Reached for any IType that is none of the three kinds, including a null cmGlobalType
            // because is is false for null. The result receives CustomFieldTypeNotSupported, and
            // neither the adapter nor any field is changed.
            return;
        }

        /// <summary>
        /// Updates a std type.
        /// </summary>
        public static void UpdateType(string name, IType cmGlobalType, ICustomField sdkCustomField, UpdateFieldDefintionResult result)
        {
            // Is the original typed (read only) defintion numeric?
            if (cmGlobalType is ITypeNumeric)
            {
                // This single-field variant takes the SDK definition from
                // sdkCustomField.Definition rather than from a separate argument. Its checks and
                // their order match the overload above.
                var typeNumeric = (ITypeNumeric)cmGlobalType;

                // Verify SDK type.
                var sdkFieldDefinitionNumeric = sdkCustomField.Definition as INumericFieldDefinition;
                // A null Definition also fails this as cast. It is reported as
                // CustomFieldUpdateDifferentType instead of throwing.
                if (sdkFieldDefinitionNumeric == null)
                {
                    result.SetError(Resources.CustomFieldUpdateDifferentType);
                    return;
                }

                // Does the SDK type implement the internal adapter?
                var typeAdapter = sdkFieldDefinitionNumeric.CmType as ITypeAdapter;
                if (typeAdapter == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                // The field is wrapped in a one-element array as the affected set, so validation
                // and discrete remapping touch only this field. If its runtime class is not
                // NumericCustomField, the Cast inside UpdateTypeNumeric throws
                // InvalidCastException.
                UpdateTypeNumeric(typeNumeric, typeAdapter, new ICustomField[] { sdkCustomField }, result);
                return;
            }

            // Is the original typed (read only) defintion string?
            if (cmGlobalType is ITypeString)
            {
                // This string branch sees only non-numeric types, because the numeric branch above
                // has already returned for those.
                var typeString = (ITypeString)cmGlobalType;

                // Verify SDK type.
                var sdkFieldDefinitionString = sdkCustomField.Definition as IStringFieldDefinition;
                if (sdkFieldDefinitionString == null)
                {
                    result.SetError(Resources.CustomFieldUpdateDifferentType);
                    return;
                }

                // Does the SDK type implement the internal adapter?
                var typeAdapter = sdkFieldDefinitionString.CmType as ITypeAdapter;
                if (typeAdapter == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                // The one-element array goes through the same validate-then-remap passes as in the
                // multi-field overload.
                UpdateTypeString(typeString, typeAdapter, new ICustomField[] { sdkCustomField }, result);
                return;
            }

            // Is the original typed (read only) defintion DateTime?
            if (cmGlobalType is ITypeDateTime)
            {
                // The DateTime branch is reached only when the type is neither numeric nor string,
                // as in the first overload.
                var typeDateTime = (ITypeDateTime)cmGlobalType;

                // Verify SDK type.
                var sdkFieldDefinitionDateTime = sdkCustomField.Definition as IDateTimeFieldDefinition;
                if (sdkFieldDefinitionDateTime == null)
                {
                    result.SetError(Resources.CustomFieldUpdateDifferentType);
                    return;
                }

                // Does the SDK type implement the internal adapter?
                var typeAdapter = sdkFieldDefinitionDateTime.CmType as ITypeAdapter;
                if (typeAdapter == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                // If this field's current date fails validation against the new type,
                // UpdateTypeDateTime records the message and the adapter keeps its old type.
                UpdateTypeDateTime(typeDateTime, typeAdapter, new ICustomField[] { sdkCustomField }, result);
                return;
            }

            // Type not supported.
            result.SetError(Resources.CustomFieldTypeNotSupported);
            // As in the first overload, a type of no supported kind, or a null type, records
            // CustomFieldTypeNotSupported.
            return;
        }
        #endregion

        #region --------------------- Method-Region (private) -----------------------

        /// <summary>
        /// Applies a new numeric type in two passes and a final step. ToList forces the Cast at
        /// once, so a field of another class throws InvalidCastException before any validation.
        /// Pass one validates each field's current value against the new type and stops at the
        /// first failure. Pass two moves values that referred to a discrete entry to that entry's
        /// new number, matched by name. Only after both passes is typeAdapter.Update called with
        /// the new type.
        /// </summary>
        private static void UpdateTypeNumeric(ITypeNumeric cmGlobalType, ITypeAdapter typeAdapter, IEnumerable<ICustomField> affectedCustomFields, UpdateFieldDefintionResult result)
        {
            // Cast all custom fields.
            var customFields = affectedCustomFields.Cast<NumericCustomField>().ToList();

            // Verify the default value (of all custom fields) of the type is valid
            // according to the new bounds and discrete list.
            foreach (var field in customFields)
            {
                // Cast passes null elements through unchanged, so a null entry in
                // affectedCustomFields reaches this loop and is skipped during validation.
                if (field != null)
                {
                    // The value is checked as it currently stands, in its BindingValue form and
                    // with its own DefaultFormatInfo, against the new type's bounds and discrete
                    // list. Remapping happens only after every field has passed.
                    var state = cmGlobalType.Validate(field.Adaptee.Value.BindingValue, field.Adaptee.Value.DefaultFormatInfo);
                    if (state.Success == false)
                    {
                        // Do not update the SDK type (remain old state).
                        result.SetError(state.ErrorMessage);
                        // Returning on the first failure records only that field's ErrorMessage.
                        // Later fields are not validated and typeAdapter.Update is never reached,
                        // so the SDK type stays as it was.
                        return;
                    }
                }
            }

            // Update all discrete values indeces of the custom fields regarding the new
            // discrete value list. Technically, the custom field value index equals the
            // type value index.
            foreach (var field in customFields)
            {
                // Only values that are NumericValue with a number present take part in remapping.
                // A field whose nullable value is empty keeps it as it is.
                var currentValue = field.Adaptee.Value as NumericValue;
                if (currentValue != null && currentValue.Value.HasValue == true)
                {
                    // If the value is of type discrete value.
                    var oldTypeNumeric = currentValue.ChromeleonType as TypeNumeric;
                    // The as cast to the concrete TypeNumeric gives access to the old type's
                    // discrete list. A value whose ChromeleonType is some other ITypeNumeric
                    // implementation is left untouched.
                    if (oldTypeNumeric != null)
                    {
                        // Find the value and index in the old list.
                        var oldDiscreteValue = oldTypeNumeric.DiscreteValues.Find(currentValue.Value.Value);
                        // Find looks up the current number in the old discrete list. A number that
                        // is not one of the old entries gives null and is not remapped.
                        if (oldDiscreteValue != null)
                        {
                            // Find the matching value of the new list.
                            var matchingDiscreteValue = cmGlobalType.DiscreteValues.FindByName(oldDiscreteValue.Name);
                            // The entry is matched in the new list by its Name, not by position or
                            // number, and an entry with no same-named counterpart leaves the field
                            // unchanged. Example: with an old list Low=1, High=2 and a field value
                            // of 2, Find returns the entry High. If the new list has High=3,
                            // FindByName returns 3, the numbers differ, and the field is set to 3
                            // through UncheckedValue. Equal numbers are skipped.
                            if (matchingDiscreteValue != null)
                            {
                                // Was the discrete value of the new list unchanged?
                                if (oldDiscreteValue.Value != matchingDiscreteValue.Value)
                                {
                                    // Update custom field discrete value.
                                    currentValue.UncheckedValue = matchingDiscreteValue.Value;
                                }
                            }
                        }
                    }
                }
            }

            // Update the SDK type with the new type.
            typeAdapter.Update(cmGlobalType);
        }

        /// <summary>
        /// String counterpart of UpdateTypeNumeric, with the same order of validate, remap, update.
        /// ToList forces the Cast to StringCustomField at once, so a field of another class throws
        /// InvalidCastException before anything is validated.
        /// </summary>
        private static void UpdateTypeString(ITypeString cmGlobalType, ITypeAdapter typeAdapter, IEnumerable<ICustomField> affectedCustomFields, UpdateFieldDefintionResult result)
        {
            // Cast all custom fields.
            var customFields = affectedCustomFields.Cast<StringCustomField>().ToList();

            // Verify the default value (of all custom fields) of the type is valid
            // according to the new bounds and discrete list. Since the types are value
            // types only, we don't need to check null.
            foreach (var field in customFields)
            {
                // Each field's current BindingValue is validated against the new string type's
                // rules before any value is touched.
                var state = cmGlobalType.Validate(field.Adaptee.Value.BindingValue, field.Adaptee.Value.DefaultFormatInfo);
                if (state.Success == false)
                {
                    // Do not update the SDK type (remain old state).
                    result.SetError(state.ErrorMessage);
                    // The first failing field's ErrorMessage goes to result and the method
                    // returns, so neither the field values nor the adapter change.
                    return;
                }
            }

            // Update all discrete values indeces of the custom fields regarding the new
            // discrete value list. Technically, the custom field value index equals the
            // type value index.
            foreach (var field in customFields)
            {
                // A string value is a reference, so a missing value shows up as a null Value
                // rather than an empty nullable. Only non-null strings are looked up in the
                // discrete lists.
                var currentValue = field.Adaptee.Value as StringValue;
                if (currentValue != null && currentValue.Value != null)
                {
                    // If the value is of type discrete value.
                    var oldTypeString = currentValue.ChromeleonType as TypeString;
                    // Only a ChromeleonType of the concrete TypeString class exposes the old
                    // discrete list used here. Other implementations skip remapping.
                    if (oldTypeString != null)
                    {
                        // Find the value and index in the old list.
                        var oldDiscreteValue = oldTypeString.DiscreteValues.Find(currentValue.Value);
                        // Find matches the current string against the old discrete list. A string
                        // that is not an entry there gives null and stays unchanged.
                        if (oldDiscreteValue != null)
                        {
                            // Find the matching value of the new list.
                            var matchingDiscreteValue = cmGlobalType.DiscreteValues.FindByName(oldDiscreteValue.Name);
                            // Matching by Name carries a field across a change in the entry's
                            // stored string. If the old entry named A held "x" and the new entry
                            // named A holds "y", the field value "x" is replaced by "y" through
                            // UncheckedValue. An entry with no same-named counterpart leaves the
                            // field alone.
                            if (matchingDiscreteValue != null)
                            {
                                // Was the discrete value of the new list unchanged?
                                if (oldDiscreteValue.Value !=  matchingDiscreteValue.Value)
                                {
                                    // Update custom field discrete value.
                                    currentValue.UncheckedValue = matchingDiscreteValue.Value;
                                }
                            }
                        }
                    }
                }
            }

            // Update the SDK type with the new type.
            typeAdapter.Update(cmGlobalType);
        }

        /// <summary>
        /// DateTime counterpart of the two routines above, in the same order. It casts all fields
        /// to DateTimeCustomField, throwing InvalidCastException on another class. It then
        /// validates every current value, remaps discrete dates by entry name, and finally updates
        /// the adapter.
        /// </summary>
        private static void UpdateTypeDateTime(ITypeDateTime cmGlobalType, ITypeAdapter typeAdapter, IEnumerable<ICustomField> affectedCustomFields, UpdateFieldDefintionResult result)
        {
            // Cast all custom fields.
            var customFields = affectedCustomFields.Cast<DateTimeCustomField>().ToList();

            // Verify the default value (of all custom fields) of the type is valid
            // according to the new bounds and discrete list. Since the types are value
            // types only, we don't need to check null.
            foreach (var field in customFields)
            {
                // Validation checks the field's current BindingValue, with its DefaultFormatInfo,
                // against the new DateTime type's bounds and discrete list.
                var state = cmGlobalType.Validate(field.Adaptee.Value.BindingValue, field.Adaptee.Value.DefaultFormatInfo);
                if (state.Success == false)
                {
                    // Do not update the SDK type (remain old state).
                    result.SetError(state.ErrorMessage);
                    // Stopping here leaves every field value and the adapter's type as they were.
                    // Only the first failure's message is recorded.
                    return;
                }
            }

            // Update all discrete values indeces of the custom fields regarding the new
            // discrete value list. Technically, the custom field value index equals the
            // type value index.
            foreach (var field in customFields)
            {
                // A DateTimeValue holds a nullable date, so HasValue is checked before Value.Value
                // is read. A field without a date is skipped.
                var currentValue = field.Adaptee.Value as DateTimeValue;
                if (currentValue != null && currentValue.Value.HasValue == true)
                {
                    // If the value is of type discrete value.
                    var oldTypeDateTime = currentValue.ChromeleonType as TypeDateTime;
                    // Remapping needs the concrete TypeDateTime class for its DiscreteValues. Any
                    // other ChromeleonType skips this field.
                    if (oldTypeDateTime != null)
                    {
                        // Find the value and index in the old list.
                        var oldDiscreteValue = oldTypeDateTime.DiscreteValues.Find(currentValue.Value.Value);
                        // Find looks up the current date in the old discrete list. A date that is
                        // not an entry there gives null and remains unchanged.
                        if (oldDiscreteValue != null)
                        {
                            // Find the matching value of the new list.
                            var matchingDiscreteValue = cmGlobalType.DiscreteValues.FindByName(oldDiscreteValue.Name);
                            // The new entry is found by the old entry's Name. If its date differs
                            // from the old entry's date, the field takes the new date through
                            // UncheckedValue. If the name has no match in the new list, the field
                            // keeps its old date.
                            if (matchingDiscreteValue != null)
                            {
                                // Was the discrete value of the new list unchanged?
                                if (oldDiscreteValue.Value != matchingDiscreteValue.Value)
                                {
                                    // Update custom field discrete value.
                                    currentValue.UncheckedValue = matchingDiscreteValue.Value;
                                }
                            }
                        }
                    }
                }
            }

            // Update the SDK type with the new type.
            typeAdapter.Update(cmGlobalType);
        }
        #endregion
    }
}
