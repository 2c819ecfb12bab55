using System;
using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
	/// <summary>
	/// Instrument method time in minutes.
	/// </summary>
    public struct MethodTime
	{
		/// <summary>
		/// Ticks are the integer unit used for equality and hashing: 1 minute is 6000 ticks, so one
		/// tick is 10 ms.
		/// </summary>
		private const double m_FactorInternalToTicks = 6000d; // 6000 ticks/min (see IInstrumentMethodScript.SetPortionOutputData)
		private const double m_FactorInternalToSeconds = 60d; // (60 s/min)
		private const double m_FactorInternalToMinutes = 1d; // (60 s/min)/(60 s/min)
        
		/// <summary>
		/// Kept in minutes; Initial is kept as negative infinity.
		/// </summary>
		private double m_InternalValue;
		/// <summary>
		/// False for default(MethodTime), so IsValid rejects that value even though it reads as 0
		/// minutes.
		/// </summary>
		private bool m_IsInitialized;

		private static readonly double m_InternalInitialTime = Double.NegativeInfinity;
		/// <summary>
		/// int.MinValue is reserved for Initial by the tick conversions, so the lowest regular tick
		/// count is one above it.
		/// </summary>
		private static readonly double m_InternalMinimumTime = TicksToInternal(int.MinValue + 1);
		/// <summary>
		/// About 357913.9 minutes (2147483647 / 6000).
		/// </summary>
		private static readonly double m_InternalMaximumTime = TicksToInternal(int.MaxValue);

		internal MethodTime(double minutes)
		{
			m_InternalValue = minutes;
			m_IsInitialized = true;
		}

		/// <summary>
		/// The time of the host's method model; its Initial stays Initial, an invalid time stays invalid.
		/// </summary>
		internal MethodTime(Dionex.Chromeleon.Common.DataTypes.MethodTime cmTime)
		{
			m_InternalValue = cmTime.IsInitial ? m_InternalInitialTime : cmTime.Minutes;
			m_IsInitialized = cmTime.IsValid;
		}

		/// <summary>
		/// Returns a <see cref="MethodTime"/> from the given number of minutes.
		/// </summary>
		public static MethodTime FromMinutes(double minutes)
		{
			// The factor is 1, so minutes are stored unchanged.
			return new MethodTime(minutes / m_FactorInternalToMinutes);
		}

		/// <summary>
		/// Returns a <see cref="MethodTime"/> from the given number of seconds.
		/// </summary>
		public static MethodTime FromSeconds(double seconds)
		{
			// For example, 90 seconds is stored as 1.5 minutes.
			return new MethodTime(seconds / m_FactorInternalToSeconds);
		}

		/// <summary>
		/// Gets the initial <see cref="MethodTime"/>, which represents a time before everything other else happens. You can use this value for script ending and injection triggering.
		/// </summary>
		public static MethodTime Initial
		{
			get
			{
				return new MethodTime(m_InternalInitialTime);
			}
		}

		/// <summary>
		/// Returns a MethodTime of 0 minutes.
		/// </summary>
		public static MethodTime Zero
		{
			get
			{
				return MethodTime.FromMinutes(0);
			}
		}

		/// <exclude/>
		public static bool Equals(MethodTime a, MethodTime b)
		{
			// Compares rounded ticks, so values within half a tick are equal: 1.00008 minutes is
			// 6000.48 ticks and rounds to 6000, the same as 1 minute.
			return (a.IsInitial && b.IsInitial) || (!a.IsInitial && !b.IsInitial && a.Ticks == b.Ticks);
		}

		/// <exclude/>
		public static bool operator ==(MethodTime a, MethodTime b)
		{
			return MethodTime.Equals(a, b);
		}

		/// <exclude/>
		public static bool operator !=(MethodTime a, MethodTime b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Gets the time in seconds or negative infinity if this <see cref="MethodTime"/> belongs to <see cref="Initial"/>.
		/// </summary>
		public double Seconds
		{
			get
			{
				if (IsInitial)
				{
					return Double.NegativeInfinity;
				}
				return this.m_InternalValue * m_FactorInternalToSeconds;
			}
		}

		/// <summary>
		/// Gets the time in minutes or negative infinity if this <see cref="MethodTime"/> belongs to <see cref="Initial"/>.
		/// </summary>
		public double Minutes
		{
			get
			{
				if (IsInitial)
				{
					return Double.NegativeInfinity;
				}
				return this.m_InternalValue * m_FactorInternalToMinutes;
			}
		}

		/// <summary>
		/// Gets whether this <see cref="MethodTime"/> belongs to <see cref="Initial"/>.
		/// </summary>
		public bool IsInitial
		{
			get
			{
				return this.m_InternalValue == m_InternalInitialTime;
			}
		}

		/// <summary>
		/// Gets if this <see cref="MethodTime"/> is valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				if (!this.m_IsInitialized)
				{
					return false;
				}

                // Initial lies outside the tick range but is accepted explicitly; NaN fails every
                // comparison and is invalid.
                return (m_InternalValue <= m_InternalMaximumTime && m_InternalValue >= m_InternalMinimumTime)
                       || m_InternalValue == m_InternalInitialTime;
			}
		}

		/// <exclude/>
		public override string ToString()
		{
			if (IsInitial)
			{
				return "{Initial Time}";
			}
			else
			{
				return this.Minutes.ToString();
			}
		}

		/// <exclude/>
		public override bool Equals(Object obj)
		{
			return (obj is MethodTime) && this == (MethodTime)obj;
		}

		/// <exclude/>
		public override int GetHashCode()
		{
			// Matches Equals because both use the rounded tick count; Initial hashes to
			// int.MinValue.
			return Ticks;
		}

		private static int InternalToTicks(double internalValue)
		{
            // special case: preserve 'initial time'
			if (internalValue == m_InternalInitialTime)
			{
                return int.MinValue;
			}
            // Rounds half away from zero, so +0.5 tick becomes 1 and -0.5 becomes -1.
            return (int)Math.Round(internalValue * m_FactorInternalToTicks, MidpointRounding.AwayFromZero);
		}

		private static double TicksToInternal(int ticks)
		{
            // special case: preserve 'initial time'
			if (ticks == int.MinValue)
			{
				return m_InternalInitialTime;
			}
            return ticks / m_FactorInternalToTicks;
		}

		private int Ticks
		{
			get
			{
				// 6000 ticks/min (see IInstrumentMethodScript.SetPortionOutputData)
				return InternalToTicks(this.m_InternalValue);
			}
		}
    }
}
