/*
 * Encodes the ack for a single-property read. The object id becomes context tag 0 and the property
 * id context tag 1. The array index becomes context tag 2 when present, and the value goes inside
 * constructed tag 3. Equality and hashing cover the same four fields, treating nulls as equal.
 */
using System.Collections.Generic;
using BACNet.Models;
using System.Linq;

namespace BACNet
{
    public class ReadPropertyAck : ConfirmedServiceAck
    {
        public ObjectIdentifier ObjectIdentifier { get; set; }

        public PropertyIdEnum PropertyIdentifier { get; set; }

        public uint? PropertyArrayIndex { get; set; }

        public PropertyValue PropertyValue { get; set; }

        public override List<byte> GetBytes()
        {
            // ObjectIdentifier and PropertyValue must both be set before encoding, since both are
            // dereferenced without checks.
            var tags = new List<Tag>
            {
                ObjectIdentifier.ToApplicationTags().First().ToContextTag(0),
                new EnumValue<PropertyIdEnum>(PropertyIdentifier).ToApplicationTags().First().ToContextTag(1)
            };

            // A null index omits tag 2 entirely; index 0 still writes it.
            if (PropertyArrayIndex.HasValue)
                tags.Add(
                    new UIntValue {Value = PropertyArrayIndex.Value}.ToApplicationTags().First().ToContextTag(2));

            var complexTag = new ComplexTag {TagNumber = 3}; // [3] Property Value opening
            // An array value is cast to ArrayBase to emit all its element tags, so IsArray may
            // only be true on ArrayBase subclasses or the cast throws.
            if (PropertyValue.IsArray)
            {
                complexTag.SubTags = ((ArrayBase) PropertyValue).GetAllTags();
            }
            else
            {
                complexTag.SubTags = PropertyValue.ToApplicationTags();
            }
            tags.Add(complexTag);
            // Tags are turned into bytes in the order they were added.
            return tags.SelectMany(t => t.GetBytes()).ToList();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ReadPropertyAck) obj);
        }

        protected bool Equals(ReadPropertyAck other)
        {
            return Equals(ObjectIdentifier, other.ObjectIdentifier)
                && PropertyArrayIndex == other.PropertyArrayIndex
                && PropertyIdentifier == other.PropertyIdentifier
                && Equals(PropertyValue, other.PropertyValue);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = ObjectIdentifier?.GetHashCode() ?? 0;
                hashCode = (hashCode*397) ^ PropertyArrayIndex.GetHashCode();
                hashCode = (hashCode*397) ^ (int) PropertyIdentifier;
                hashCode = (hashCode*397) ^ (PropertyValue?.GetHashCode() ?? 0);
                return hashCode;
            }
        }
    }
}
