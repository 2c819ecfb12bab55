namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>
    /// A <see langword="interface"/> that does convert between different units.
    /// </summary>
    public interface IUnitConverter
    {
        /// <summary>
        /// Converts a value from a oldUnit to a newUnit.
        /// </summary>
        /// <param name="sourceUnit">The old unit.</param>
        /// <param name="targetUnit">The new unit.</param>
        /// <param name="value">The value which should be converted.</param>
        /// <param name="result">The result.</param>
        /// <returns><c>True</c>, when the value could be converted.</returns>
        bool TryConvert(string sourceUnit, Unit targetUnit, double value, out double result);

        /// <summary>
        /// Converts a value from a oldUnit to a newUnit.
        /// </summary>
        /// <param name="sourceUnit">The old unit.</param>
        /// <param name="targetUnit">The new unit.</param>
        /// <param name="value">The value which should be converted.</param>
        /// <param name="result">The result.</param>
        /// <returns><c>True</c>, when the value could be converted.</returns>
        bool TryConvert(Unit sourceUnit, string targetUnit, double value, out double result);

        /// <summary>
        /// Converts a value from a oldUnit to a newUnit.
        /// </summary>
        /// <param name="sourceUnit">The old unit.</param>
        /// <param name="targetUnit">The new unit.</param>
        /// <param name="value">The value which should be converted.</param>
        /// <param name="result">The result.</param>
        /// <returns><c>True</c>, when the value could be converted.</returns>
        bool TryConvert(Unit sourceUnit, Unit targetUnit, double value, out double result);

        /// <summary>
        /// Converts a value from a oldUnit to a newUnit.
        /// </summary>
        /// <param name="sourceUnit">The old unit.</param>
        /// <param name="targetUnit">The new unit.</param>
        /// <param name="value">The value which should be converted.</param>
        /// <param name="result">The result.</param>
        /// <returns><c>True</c>, when the value could be converted.</returns>
        bool TryConvert(string sourceUnit, string targetUnit, double value, out double result);

        /// <summary>
        /// Gets the unit.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>The <see cref="Unit"/> instance.</returns>
        Unit GetUnit(string source);
    }

    /// <summary>
    /// Available units in Chromeleon.
    /// </summary>
    public enum Unit
    {
        /// <summary>An unknown unit.</summary>
        Unknown = 0,

        /// <summary>Kelvin.</summary>
        Kelvin,

        /// <summary>Celsius.</summary>
        Celsius,

        /// <summary>Fahrenheit.</summary>
        Fahrenheit,

        /// <summary>Meter (cubic) (Cubic meter).</summary>
        Meter3,

        /// <summary>Liter.</summary>
        Liter,

        /// <summary>Milliliter.</summary>
        MilliLiter,

        /// <summary>Microliter.</summary>
        MicroLiter,

        /// <summary>Meter (cubic) per sec (Cubic meter per sec).</summary>
        Meter3PerSec,

        /// <summary>Microliter per min.</summary>
        MicroLiterPerMin,

        /// <summary>Microliter per sec.</summary>
        MicroLiterPerSec,

        /// <summary>MilliLiter per minute.</summary>
        MilliLiterPerMin,

        /// <summary>Hour.</summary>
        Hour,

        /// <summary>Minute.</summary>
        Minute,

        /// <summary>Second.</summary>
        Second,

        /// <summary>Millisecond.</summary>
        MilliSecond,

        /// <summary>Microsecond.</summary>
        MicroSecond,

        /// <summary>Meter per sec.</summary>
        MeterPerSec,

        /// <summary>Millimeter per sec.</summary>
        MilliMeterPerSec,

        /// <summary>Ampere.</summary>
        Ampere,

        /// <summary>MilliAmpere.</summary>
        MilliAmpere,

        /// <summary>MicroAmpere.</summary>
        MicroAmpere,

        /// <summary>Nanoampere.</summary>
        NanoAmpere,

        /// <summary>PicoAmpere.</summary>
        PicoAmpere,

        /// <summary>Siemens.</summary>
        Siemens,

        /// <summary>MilliSiemens.</summary>
        MilliSiemens,

        /// <summary>MicroSiemens.</summary>
        MicroSiemens,

        /// <summary>Nanosiemens.</summary>
        NanoSiemens,

        /// <summary>Coulomb.</summary>
        Coulomb,

        /// <summary>MicroCoulomb.</summary>
        MicroCoulomb,

        /// <summary>Nanocoulomb.</summary>
        NanoCoulomb,

        /// <summary>Per Kelvin.</summary>
        PerKelvin,

        /// <summary>Percent per degree Celsius.</summary>
        PercentPerCelsius,

        /// <summary>Meter.</summary>
        Meter,

        /// <summary>Millimeter.</summary>
        MilliMeter,

        /// <summary>Micrometer.</summary>
        MicroMeter,

        /// <summary>NanoMeter.</summary>
        NanoMeter,

        /// <summary>Angstrom</summary>
        Angstroem,

        /// <summary>Counts.</summary>
        Counts,

        /// <summary>Counts per sec.</summary>
        CountsPerSec,

        /// <summary>RIU.</summary>
        RIU,

        /// <summary>MicroRIU.</summary>
        MicroRIU,

        /// <summary>NanoRIU.</summary>
        NanoRIU,

        /// <summary>RIU per Volt.</summary>
        RIUPerVolt,

        /// <summary>MicroRIU per Volt.</summary>
        MicroRIUPerVolt,

        /// <summary>Pascal.</summary>
        Pascal,

        /// <summary>KiloPascal.</summary>
        KiloPascal,

        /// <summary>Bar.</summary>
        Bar,

        /// <summary>MegaPascal.</summary>
        MegaPascal,

        /// <summary>Psi.</summary>
        Psi,

        /// <summary>None.</summary>
        None,

        /// <summary>Percent.</summary>
        Percent,

        /// <summary>Per Pascal.</summary>
        PerPascal,

        /// <summary>Per Megabar.</summary>
        PerMegaBar,

        /// <summary>Hertz.</summary>
        Hertz,

        /// <summary>KiloHertz.</summary>
        KiloHertz,

        /// <summary>MegaHertz.</summary>
        MegaHertz,

        /// <summary>Volt.</summary>
        Volt,

        /// <summary>mV.</summary>
        MilliVolt,

        /// <summary>Microvolt.</summary>
        MicroVolt,

        /// <summary>Watt.</summary>
        Watt,

        /// <summary>Absorption Unit (AU).</summary>
        AU,

        /// <summary>Absorption Unit (mAU).</summary>
        MilliAU,

        /// <summary>Absorption Unit (μAU).</summary>
        MicroAU,

        /// <summary>Kg.</summary>
        KiloGram,

        /// <summary>Gram.</summary>
        Gram,

        /// <summary>AtomicMass.</summary>
        AtomicMass,

        /// <summary>Mol per m³.</summary>
        MolPerMeter3,

        /// <summary>Millimolar.</summary>
        MilliMolar,

        /// <summary>RIU per sec.</summary>
        RIUPerSec,

        /// <summary>nRIU per hour.</summary>
        NanoRIUPerHour,

        /// <summary>Kg per m³.</summary>
        KiloGramPerMeter3,

        /// <summary>Gram per ml.</summary>
        GramPerMilliLiter,

        /// <summary>m³/sec².</summary>
        Meter3PerSec2,

        /// <summary>ml/min².</summary>
        MilliLiterPerMin2,

        /// <summary>Number of revolutions per minute.</summary>
        RevolutionsPerMin,

        /// <summary>ml per hour.</summary>
        MilliLiterPerHour,

        /// <summary>Inch.</summary>
        Inch,

        /// <summary>Centimeter.</summary>
        CentiMeter,

        /// <summary>A conductivity unit used in Germany.</summary>
        FU,

        /// <summary>A conductivity unit used in the USA.</summary>
        LU,

        /// <summary>Ohm.</summary>
        Ohm,

        /// <summary>Centimeter per second.</summary>
        CentiMeterPerSec,

        /// <summary>Nanoliter.</summary>
        NanoLiter,

        /// <summary>Nanoliter per minute.</summary>
        NanoLiterPerMin,

        /// <summary>NanoLiter per sec.</summary>
        NanoLiterPerSec,

        /// <summary>Liter alt.</summary>
        LiterAlt,

        /// <summary>Milliliter alt.</summary>
        MilliLiterAlt,

        /// <summary>Microliter alt.</summary>
        MicroLiterAlt,

        /// <summary>Microliter alt per min.</summary>
        MicroLiterAltPerMin,

        /// <summary>Microliter alt per sec.</summary>
        MicroLiterAltPerSec,

        /// <summary>MilliLiter alt per minute.</summary>
        MilliLiterAltPerMin,

        /// <summary>Gram per ml alt.</summary>
        GramPerMilliLiterAlt,

        /// <summary>ml/min² alt.</summary>
        MilliLiterAltPerMin2,

        /// <summary>ml per hour alt.</summary>
        MilliLiterAltPerHour,

        /// <summary>Nanoliter alt.</summary>
        NanoLiterAlt,

        /// <summary>Nanoliter per minute.</summary>
        NanoLiterAltPerMin,

        /// <summary>NanoLiter per second.</summary>
        NanoLiterAltPerSec,

        /// <summary>Microdegrees.</summary>
        M_Degrees,

        /// <summary>NanoUnits.</summary>
        Nano_U,

        /// <summary>Microunits.</summary>
        Micro_U,

        /// <summary>Microunits per sec.</summary>
        Micro_U_PerSec,

        /// <summary>mpz.</summary>
        mpz,

        /// <summary>The DC signal.</summary>
        dc_signal,

        /// <summary>The DC slope.</summary>
        dc_slope,

        /// <summary>The DC curve.</summary>
        dc_curve,

        /// <summary>The millivolt per pH.</summary>
        MilliVoltPerpH,

        /// <summary>ml/min2.</summary>
        MicroLiterPerMin2,

        /// <summary>μl/min2 alt.</summary>
        MicroLiterAltPerMin2,

        /// <summary>mAU per volt.</summary>
        MilliAUPerVolt,

        /// <summary>Day.</summary>
        Day,

        /// <summary>Week.</summary>
        Week,

        /// <summary>Degrees.</summary>
        Degrees,

        /// <summary>MilliNormal.</summary>
        MilliNormal,

        /// <summary>MicroSteps.</summary>
        MicroSteps,

        /// <summary>Counts per μs.</summary>
        CountsPerMicroSeconds,

        /// <summary>ml per stroke.</summary>
        MilliLiterPerStroke,

        /// <summary>ml alt per stroke.</summary>
        MilliLiterAltPerStroke,

        /// <summary>Per GigaPascal.</summary>
        PerGigaPascal,

        /// <summary>MilliJoule.</summary>
        MilliJoule,

        /// <summary>Joule.</summary>
        Joule,

        /// <summary>KiloJoule.</summary>
        KiloJoule,

        /// <summary>MegaJoule.</summary>
        MegaJoule,

        /// <summary>Rev per sec.</summary>
        RevolutionsPerSec,

        /// <summary>Degrees per hour.</summary>
        DegreesPerHour,

        /// <summary>Degrees per sec.</summary>
        DegreesPerSec,

        /// <summary>μS/hour.</summary>
        Micro_S_PerHour,

        /// <summary>μS/sec.</summary>
        Micro_S_PerSec,

        /// <summary>μm/sec.</summary>
        Micro_M_PerSec,

        /// <summary>Per hour.</summary>
        PerHour,

        /// <summary>Per second.</summary>
        PerSec,

        /// <summary>Log LU.</summary>
        Log_LU,

        /// <summary>Log AU.</summary>
        Log_AU,

        /// <summary>Drops per hour.</summary>
        DropsPerHour,

        /// <summary>Kelvin.min.</summary>
        KelvinMinute,

        /// <summary>LU/sec.</summary>
        LU_PerSec,

        /// <summary>Psi per sec.</summary>
        PsiPerSec,

        /// <summary>Transmittance.</summary>
        TR,

        /// <summary>Wattminute.</summary>
        WattMinute,

        /// <summary>W.K⁻¹.s⁻¹.</summary>
        WattPerKelvinSec,

        /// <summary>W.K⁻¹.</summary>
        WattPerKelvin,

        /// <summary>Bar per minute.</summary>
        BarPerMinute,

        /// <summary>Bar per sec.</summary>
        BarPerSec,

        /// <summary>Counts per hour.</summary>
        CountsPerHour,

        /// <summary>Cts.</summary>
        Cts,

        /// <summary>Counts per microsecond.</summary>
        CtsPerMicrosec,

        /// <summary>mAU/hour.</summary>
        MilliAuPerHour,

        /// <summary>mAU/sec.</summary>
        MilliAuPerSec,

        /// <summary>MilliEquivalents per column.</summary>
        MeqPerCol,

        /// <summary>nRIU/sec.</summary>
        NanoRiuPerSec,

        /// <summary>Nanoliter per bar.</summary>
        NanoLiterPerBar,

        /// <summary>MilliCoulomb.</summary>
        MilliCoulomb,

        /// <summary>Degrees per minute.</summary>
        DegreesPerMinute,

        /// <summary>Atmosphere.</summary>
        Atm,

        /// <summary>Kiloohms.</summary>
        KiloOhm,

        /// <summary>Per centimeter.</summary>
        PerCentimeter,

        /// <summary>Millisiemens per centimeter.</summary>
        MilliSiemensPerCentimeter,

        /// <summary>Steps.</summary>
        Steps,

        /// <summary>Psi per min.</summary>
        PsiPerMinute,

        /// <summary>Kelvin per minute.</summary>
        KelvinPerMinute,

        /// <summary>MMHG (millimeter of mercury).</summary>
        MillimeterMercury,

        /// <summary>Centimeter3.</summary>
        Centimeter3,

        /// <summary>Liter per minute.</summary>
        LiterPerMin,

        /// <summary>Alt Liter per minute.</summary>
        LiterAltPerMin,

        /// <summary>Second alt.</summary>
        SecondAlt,

        /// <summary>Micro Normal.</summary>
        MicroNormal,

        /// <summary>Normal.</summary>
        Normal,

        /// <summary>Equivalents (mole).</summary>
        Equivalents,

        /// <summary>Milli equivalents (milli mole).</summary>
        MilliEquivalents,

        /// <summary>Micro equivalents (micro mole).</summary>
        MicroEquivalents,

        /// <summary>Kilocounts per second.</summary>
        KiloCountsPerSecond,

        /// <summary>Megacounts per second.</summary>
        MegaCountsPerSecond,

        /// <summary>Part per million.</summary>
        PartsPerMillion,

        /// <summary>Dalton.</summary>
        Dalton,
    }
}
