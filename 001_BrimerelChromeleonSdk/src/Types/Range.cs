/*
 * Wraps a minimum and maximum pair of comparable values, either around an existing range object or
 * around a new one built from two bounds, and exposes both bounds read-only.
 */
using System;
using Dionex.Chromeleon.Common.DataTypes;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Types
{
    /// <summary>
    /// Generic range adapter class.
    /// </summary>
    /// <typeparam name="T">The comparable value type the range is based on.</typeparam>
    internal class Range<T> : AdapterItem<Dionex.Chromeleon.Common.DataTypes.IRange<T>>, Interfaces.Types.IRange<T> where T : struct, IComparable<T>
    {
        public Range(Dionex.Chromeleon.Common.DataTypes.IRange<T> adaptee)
            : base(adaptee)
        {
        }

        /// <summary>
        /// The given bounds go straight to a new underlying range, which becomes the adaptee; no
        /// comparison between them is made here.
        /// </summary>
        public Range(T minimum, T maximum)
        {
            var range = new Dionex.Chromeleon.Common.DataTypes.Range<T>(minimum, maximum);
            Adaptee = range;
        }

        #region IRange implementation

        public T Minimum
        {
            get { return Adaptee.Minimum; }
        }

        public T Maximum
        {
            get { return Adaptee.Maximum; }
        }

        #endregion        
    }
}
