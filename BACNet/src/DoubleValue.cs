/*
 * Wraps a double as a property value and encodes it as one Double application tag built from the
 * value's bytes.
 */
using System;
using BACNet.Models;

namespace BACNet
{
    public class DoubleValue : PropertyValue
    {
        public DoubleValue()
        {

        }

        public DoubleValue(double value)
        {
            Value = value;
        }

        public double Value { get; set; }

        public override object GetValue()
        {
            return Value;
        }

        public override AppTag[] ToApplicationTags()
        {
            // BitConverter gives the eight bytes of the double in machine order, and
            // NetHelper.ToNetFormat turns them into the tag content.
            var tag = new AppTag
            {
                TagType = AppTag.TypeEnum.Double,
                Content = NetHelper.ToNetFormat(BitConverter.GetBytes(Value))
            };

            return new[] {tag};
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DoubleValue) obj);
        }

        protected bool Equals(DoubleValue other)
        {
            // Compares only Value and not the base class; double.Equals treats NaN as equal to
            // NaN, unlike ==.
            return Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
