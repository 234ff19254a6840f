/*
 * Holds an ordered, typed list of property values addressed by 1-based index, where index 0
 * reports the element count. Equality and hashing depend on the elements and their order, and the
 * elements can be enumerated or flattened into application tags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BACNet.Utils;

namespace BACNet.Models
{
    public class Array<T> : ArrayBase, IEnumerable<T>
        where T : PropertyValue
    {
        public int Count => _values.Count;

        private readonly List<T> _values  = new List<T>();

        public Array() { }

        public Array(IEnumerable<T> values)
        {
            foreach (var value in values)
            {
                _values.Add(value);
            }
        }

        public override PropertyValue Read(uint idx)
        {
            // With three elements, Read(0) returns 3, Read(3) returns the third element and
            // Read(4) throws IndexOutOfRangeException.
            if (idx == 0)
                return new UIntValue((uint) _values.Count);
            if (idx > _values.Count)
                throw new IndexOutOfRangeException();
            return _values[(int) idx - 1];
        }

        public override void Write(uint idx, PropertyValue value)
        {
            // Write only replaces an existing element at the same 1-based position and rejects
            // values that are not T.
            if (!(value is T))
            {
                throw new ArgumentOutOfRangeException("value", "Value type does not match");
            }
            _values[(int) idx - 1] = (T) value;
        }

        public void Add(T element)
        {
            _values.Add(element);
        }

        /// <summary>
        /// Concatenates each element's application tags in element order.
        /// </summary>
        public override Tag[] GetAllTags() { return _values.SelectMany(value => value.ToApplicationTags()).Cast<Tag>().ToArray(); }

        public override object GetValue() { return _values.ToArray(); }

        public IEnumerator<T> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected bool Equals(Array<T> other)
        {
            return _values.EnumEqls(other._values);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so arrays of different element types never compare
            // equal.
            if (obj.GetType() != GetType()) return false;
            return Equals((Array<T>) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 397;
                // Each step multiplies by 397 before the XOR, so the same values in a different
                // order usually hash differently.
                hashCode = _values.Aggregate(hashCode, (current, value) => (current*397) ^ value.GetHashCode());
                return hashCode;
            }
        }

        public static bool operator ==(Array<T> left, Array<T> right)
        {
            // The static object.Equals handles null operands before calling the override.
            return Equals(left, right);
        }

        public static bool operator !=(Array<T> left, Array<T> right)
        {
            return !Equals(left, right);
        }
    }
}
