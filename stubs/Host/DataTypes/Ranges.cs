// Stand-in for the host's data types (Dionex.Chromeleon.Common.DataTypes): ranges and discrete
// (named) values of a type.
namespace Dionex.Chromeleon.Common.DataTypes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public interface IRange<T>
    {
        T Minimum { get; }
        T Maximum { get; }
    }

    public class Range<T> : IRange<T> where T : IComparable<T>
    {
        public Range(T minimum, T maximum)
        {
            if (minimum.CompareTo(maximum) > 0)
            {
                throw new ArgumentException("The minimum is greater than the maximum.");
            }
            Minimum = minimum;
            Maximum = maximum;
        }

        public T Minimum { get; private set; }
        public T Maximum { get; private set; }

        public bool Contains(T value)
        {
            return Minimum.CompareTo(value) <= 0 && Maximum.CompareTo(value) >= 0;
        }
    }

    public interface IDiscreteValue<T>
    {
        T Value { get; }
        string Name { get; }
        bool ReadOnly { get; }
    }

    public class DiscreteValue<T> : IDiscreteValue<T>
    {
        public DiscreteValue(T value, string name)
        {
            Value = value;
            Name = name;
        }

        public T Value { get; private set; }
        public string Name { get; private set; }
        public bool ReadOnly { get; set; }
    }

    public enum DiscreteValueCollectionChangedType
    {
        ItemAdded,
        ItemRemoved
    }

    public class DiscreteValueChangedArgs<T> : EventArgs
    {
        public DiscreteValueChangedArgs(DiscreteValueCollectionChangedType changeType, IDiscreteValue<T> discreteValue)
        {
            ChangeType = changeType;
            DiscreteValue = discreteValue;
        }

        public DiscreteValueCollectionChangedType ChangeType { get; private set; }
        public IDiscreteValue<T> DiscreteValue { get; private set; }
    }

    public interface IDiscreteValueCollection<T> : IEnumerable<IDiscreteValue<T>>
    {
        event EventHandler<DiscreteValueChangedArgs<T>> DiscreteValueCollectionChanged;

        IDiscreteValue<T> Find(T value);

        IDiscreteValue<T> FindByName(string name);
    }

    public class DiscreteValueCollection<T> : IDiscreteValueCollection<T>
    {
        private readonly List<IDiscreteValue<T>> m_Items = new List<IDiscreteValue<T>>();

        public event EventHandler<DiscreteValueChangedArgs<T>> DiscreteValueCollectionChanged;

        public int Count => m_Items.Count;

        /// <summary>Names are unique within a collection.</summary>
        public void Add(IDiscreteValue<T> item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            if (FindByName(item.Name) != null) throw new ArgumentException("A discrete value named '" + item.Name + "' exists already.");
            m_Items.Add(item);
            DiscreteValueCollectionChanged?.Invoke(this, new DiscreteValueChangedArgs<T>(DiscreteValueCollectionChangedType.ItemAdded, item));
        }

        public bool Remove(IDiscreteValue<T> item)
        {
            if (!m_Items.Remove(item)) return false;
            DiscreteValueCollectionChanged?.Invoke(this, new DiscreteValueChangedArgs<T>(DiscreteValueCollectionChangedType.ItemRemoved, item));
            return true;
        }

        public void Clear()
        {
            foreach (var item in m_Items.ToList()) Remove(item);
        }

        public IDiscreteValue<T> Find(T value)
        {
            return m_Items.FirstOrDefault(item => EqualityComparer<T>.Default.Equals(item.Value, value));
        }

        public IDiscreteValue<T> FindByName(string name)
        {
            return m_Items.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.Ordinal));
        }

        public IEnumerator<IDiscreteValue<T>> GetEnumerator() => m_Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_Items.GetEnumerator();
    }
}
