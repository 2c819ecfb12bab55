namespace Brimerel.Bootstrapper.Utilities
{
    using System.Threading;

    /// <summary>
    /// A flag that threads can set, reset and read safely.
    /// </summary>
    internal sealed class ThreadSafeFlag
    {
        private int m_Value;

        internal ThreadSafeFlag(bool isSet)
        {
            m_Value = isSet ? 1 : 0;
        }

        internal bool IsSet
        {
            get { return Volatile.Read(ref m_Value) == 1; }
        }

        /// <summary>
        /// Returns true only for the call that changed the flag from reset to set.
        /// </summary>
        internal bool Set()
        {
            return Interlocked.Exchange(ref m_Value, 1) == 0;
        }

        /// <summary>
        /// Returns true only for the call that changed the flag from set to reset.
        /// </summary>
        internal bool Reset()
        {
            return Interlocked.Exchange(ref m_Value, 0) == 1;
        }
    }
}
