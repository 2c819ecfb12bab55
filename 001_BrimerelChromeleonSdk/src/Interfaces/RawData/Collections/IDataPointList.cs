/*
 * Declares an indexed, countable list of data points that can locate the index of the point at a
 * given X or on either side of it.
 */
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.RawData.Collections
{
    public interface IDataPointList : IEnumerable<IDataPoint>
    {
        int Count { get; }

        IDataPoint this[int index] { get; }

        int IndexAtOrBefore(double x);

        int IndexAtOrAfter(double x);
    }
}
