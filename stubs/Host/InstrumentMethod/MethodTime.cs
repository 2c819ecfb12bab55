// Stand-in for the host's method time (Dionex.Chromeleon.Common.DataTypes.MethodTime): the time of a
// stage or time step in minutes, or "Initial" (before the time table starts).
namespace Dionex.Chromeleon.Common.DataTypes
{
    using System;
    using System.Globalization;

    public struct MethodTime : IComparable<MethodTime>
    {
        private readonly double m_Minutes;
        private readonly bool m_IsValid;

        private MethodTime(double minutes)
        {
            m_Minutes = minutes;
            m_IsValid = true;
        }

        public static MethodTime Initial
        {
            get { return new MethodTime(double.NegativeInfinity); }
        }

        public static MethodTime FromMinutes(double minutes)
        {
            if (double.IsNaN(minutes) || double.IsInfinity(minutes)) throw new ArgumentOutOfRangeException("minutes");
            return new MethodTime(minutes);
        }

        /// <summary>"Initial" or minutes with three decimals.</summary>
        public static bool TryParse(string text, out MethodTime time)
        {
            double minutes;
            time = new MethodTime();
            if (string.Equals(text, "Initial", StringComparison.OrdinalIgnoreCase)) time = Initial;
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out minutes)) time = FromMinutes(minutes);
            return time.IsValid;
        }

        public bool IsValid { get { return m_IsValid; } }

        public bool IsInitial { get { return m_IsValid && double.IsNegativeInfinity(m_Minutes); } }

        public double Minutes { get { return m_Minutes; } }

        public int CompareTo(MethodTime other)
        {
            return m_Minutes.CompareTo(other.m_Minutes);
        }

        public override bool Equals(object obj)
        {
            return obj is MethodTime && ((MethodTime)obj).m_IsValid == m_IsValid && ((MethodTime)obj).m_Minutes.Equals(m_Minutes);
        }

        public override int GetHashCode()
        {
            return m_Minutes.GetHashCode();
        }

        public override string ToString()
        {
            if (!m_IsValid) return "Invalid";
            return IsInitial ? "Initial" : m_Minutes.ToString("0.000", CultureInfo.InvariantCulture);
        }
    }
}
