/*
 * Wraps an int as a property value and encodes it as one SignedInteger application tag. Equality
 * and hashing combine the base class result with Value.
 */
using System;
using BACNet.Models;

namespace BACNet
{
    public class IntValue : PropertyValue
    {
        public IntValue()
        {
        }

        public IntValue(int value)
        {
            Value = value;
        }

        public int Value { get; set; }

        public override object GetValue()
        {
            return Value;
        }

        public override AppTag[] ToApplicationTags()
        {
            // The four bytes from BitConverter pass through the ToNetFormat and CutZerosAndFfs
            // extensions, in that order, before becoming the tag content.
            var tag = new AppTag
            {
                TagType = AppTag.TypeEnum.SignedInteger,
                Content = BitConverter.GetBytes(Value).ToNetFormat().CutZerosAndFfs()
            };
            return new[] {tag};
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((IntValue) obj);
        }

        protected bool Equals(IntValue other)
        {
            // Unlike DoubleValue, equality here also requires the base PropertyValue comparison to
            // succeed.
            return base.Equals(other) && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * 397) ^ Value;
        }

        public static bool operator ==(IntValue left, IntValue right)
        {
            // Two nulls compare equal and one null compares unequal before Equals(object) is
            // reached.
            return Equals(left, right);
        }

        public static bool operator !=(IntValue left, IntValue right)
        {
            return !Equals(left, right);
        }
    }
}
