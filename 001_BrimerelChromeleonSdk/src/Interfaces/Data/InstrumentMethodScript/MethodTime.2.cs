/*
 * Represents an instrument method time as a double count of minutes, with a special Initial value
 * held as negative infinity. FromMinutes and FromSeconds convert into that internal value, and the
 * Seconds and Minutes properties convert back. Equality and hashing both go through Ticks, the
 * value rounded to hundredths of a second, so times that round to the same tick compare equal and
 * hash alike. IsValid combines the constructor flag with a range check derived from the tick
 * limits.
 */
#region SEC using statements

using System;

#endregion SEC using statements

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    public struct MethodTime
    {
        #region SEC internal constants
        /// <summary>
        /// One internal minute is 6000 ticks, so a tick is a hundredth of a second.
        /// </summary>
        private const double m_FactorInternalToTicks = 6000;
        private const double m_FactorInternalToSeconds = 60;
        private const double m_FactorInternalToMinutes = 1;

        private static readonly double m_InternalInitialTime = double.NegativeInfinity;
        /// <summary>
        /// Int32.MinValue is reserved as the tick code for Initial, so the smallest regular time
        /// starts one tick above it.
        /// </summary>
        private static readonly double m_InternalMinimumTime = TicksToInternal(int.MinValue + 1);
        private static readonly double m_InternalMaximumTime = TicksToInternal(int.MaxValue);
        #endregion

        private double m_InternalValue;
        private bool m_IsInitialized; // default field initialization for structs is not executed so use the bool property to know if constructor was called

        #region SEC ctors

        /// <summary>
        /// Takes minutes directly; the factories divide by their factor before calling it.
        /// </summary>
        internal MethodTime(double minutes)
        {
            m_InternalValue = minutes;
            m_IsInitialized = true;
        }
        #endregion SEC ctors

        #region SEC static constructor methods

        public static MethodTime FromMinutes(double minutes)
        {
            return new MethodTime(minutes / m_FactorInternalToMinutes);
        }

        public static MethodTime FromSeconds(double seconds)
        {
            return new MethodTime(seconds / m_FactorInternalToSeconds);
        }
        #endregion SEC static constructor methods

        public static MethodTime Initial
        {
            get { return new MethodTime(m_InternalInitialTime); }
        }

        public static MethodTime Zero
        {
            get { return MethodTime.FromMinutes(0); }
        }

        /// <summary>
        /// Example: FromSeconds(1.004) gives 100.4 ticks, rounded to 100, so it equals
        /// FromSeconds(1).
        /// </summary>
        public static bool Equals(MethodTime a, MethodTime b)
        {
            // if both are Initial, they are equal
            if (a.IsInitial && b.IsInitial)
            {
                return true;
            }
            // if just one is initial, they are not
            if (a.IsInitial || b.IsInitial)
            {
                return false;
            }
            // else: compare values
            return (a.Ticks == b.Ticks);
        }

        public static bool operator ==(MethodTime a, MethodTime b)
        {
            return MethodTime.Equals(a, b);
        }

        public static bool operator !=(MethodTime a, MethodTime b)
        {
            return !MethodTime.Equals(a, b);
        }

        public double Seconds
        {
            get
            {
                if (this.IsInitial)
                {
                    return double.NegativeInfinity;
                }
                return m_InternalValue*m_FactorInternalToSeconds;
            }
        }

        public double Minutes
        {
            get
            {
                if (this.IsInitial)
                {
                    return double.NegativeInfinity;
                }
                return m_InternalValue * m_FactorInternalToMinutes;
            }
        }

        public bool IsInitial
        {
            get { return (m_InternalValue == m_InternalInitialTime); }
        }

        public bool IsValid
        {
            get
            {
                if (!m_IsInitialized)
                {
                    return false;
                }
                // A default MethodTime has value 0 but the flag false, so it is invalid even
                // though it compares equal to Zero. Because && binds tighter than ||, Initial
                // counts as valid although it lies below the minimum.
                return (m_InternalValue >= m_InternalMinimumTime) &&
                       (m_InternalValue <= m_InternalMaximumTime) ||
                       (m_InternalValue == m_InternalInitialTime);
            }
        }

        public override string ToString()
        {
            if (this.IsInitial)
            {
                return "{Initial Time}";
            }
            // The minutes are formatted with the current culture.
            return Minutes.ToString();
        }

        public override bool Equals(object obj)
        {
            return ((obj is MethodTime) && (this == (MethodTime)obj));
        }

        public override int GetHashCode()
        {
            // Consistent with Equals because both use Ticks; Initial hashes to Int32.MinValue.
            return Ticks;
        }

        private static int InternalToTicks(double internalValue)
        {
            if (internalValue == m_InternalInitialTime) // no rounding performed for this value
                return Int32.MinValue;

            // Halves round away from zero, so 0.5 tick becomes 1 and -0.5 becomes -1.
            return (int)Math.Round(internalValue * m_FactorInternalToTicks, MidpointRounding.AwayFromZero);
        }

        private static double TicksToInternal(int ticks)
        {
            if (ticks == Int32.MinValue) // no rounding performed for this value
                return m_InternalInitialTime;

            return ticks / m_FactorInternalToTicks;
        }

        private int Ticks
        {
            get { return InternalToTicks(m_InternalValue); }
        }
    }
}
