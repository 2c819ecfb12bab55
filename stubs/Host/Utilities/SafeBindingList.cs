// Stand-in for the host's utility library (Dionex.Common.Utilities): the binding list that the
// instrument client hands out and its thread-safe copy helpers.
namespace Dionex.Common.Utilities
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public class SafeBindingList<T> : BindingList<T>
    {
        /// <summary>Adds the items with one Reset notification instead of one per item.</summary>
        public void AddMany(IEnumerable<T> items)
        {
            var raise = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            try
            {
                foreach (var item in items)
                {
                    Add(item);
                }
            }
            finally
            {
                RaiseListChangedEvents = raise;
            }
            ResetBindings();
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>Copies the sequence into a new list; with lockSource the copy is taken under the source's lock.</summary>
        public static List<T> SafeToList<T>(this IEnumerable<T> source, bool lockSource = false)
        {
            if (!lockSource)
            {
                return source.ToList();
            }
            lock (source)
            {
                return source.ToList();
            }
        }
    }
}
