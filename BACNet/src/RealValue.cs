/*
 * Holds a float property value. ToApplicationTags encodes it as one Real application tag holding
 * its four IEEE-754 bytes in network order.
 */
using System;
using BACNet.Models;
using BACNet.Utils;

namespace BACNet
{
    public class RealValue : PropertyValue
    {
        public RealValue()
        {
        }

        public RealValue(float value)
        {
            Value = value;
        }

        public float Value { get; set; }

        public override object GetValue() => Value;

        public override AppTag[] ToApplicationTags()
        {
            var tag = new AppTag()
            {
                TagType = AppTag.TypeEnum.Real,
                Content = BitConverter.GetBytes(Value).ToNetFormat()
            };
            return new[] { tag };
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((RealValue) obj);
        }

        protected bool Equals(RealValue other)
        {
            // float.Equals treats NaN as equal to NaN, unlike ==, so NaN values stay equal to
            // themselves.
            return Value.Equals(other.Value);
        }

        public override int GetHashCode() => Value.GetHashCode();
    }
}
