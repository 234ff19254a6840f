/*
 * Wraps a binary property value and encodes it as a single enumerated application tag whose one
 * content byte is the enum's numeric value. Equality and hashing combine the base class comparison
 * with Value.
 */
using BACNet.Models;

namespace BACNet
{
    public class BinValue : PropertyValue
    {
        public override AppTag[] ToApplicationTags()
        {
            // The cast to byte writes only the low eight bits of the enum value as the tag
            // content.
            var tag = new AppTag
            {
                TagType = AppTag.TypeEnum.Enumerated,
                Content = new byte[] {(byte) Value}
            };

            return new[] {tag};
        }
        public BACnetBinaryPV Value { get; set; }

        public override object GetValue() => Value;

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((BinValue) obj);
        }

        protected bool Equals(BinValue other)
        {
            return base.Equals(other) && Value == other.Value;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (base.GetHashCode()*397) ^ (int) Value;
            }
        }

        public static bool operator ==(BinValue left, BinValue right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(BinValue left, BinValue right)
        {
            return !Equals(left, right);
        }
    }
}
