/*
 * Holds a property id with an optional array index and turns them into the context tags used
 * inside a read request. GetTags encodes the id as an enumerated application tag and relabels it
 * as context 0. When the index is present, it becomes an unsigned tag relabelled as context 1.
 * Equality and hashing compare both fields, so references can be matched or used as keys.
 */
using System.Collections.Generic;
using System.Linq;
using BACNet.Models;

namespace BACNet
{
    public class BacNetPropertyReference
    {
        public BacNetPropertyReference()
        {
        }

        public BacNetPropertyReference(PropertyIdEnum propertyId, uint? arrayIdx = null)
        {
            PropertyIdentifier = propertyId;
            PropertyArrayIndex = arrayIdx;
        }

        public PropertyIdEnum PropertyIdentifier { get; set; }

        public uint? PropertyArrayIndex { get; set; }

        public List<Tag> GetTags()
        {
            var tags = new List<Tag>
            {
                new EnumValue<PropertyIdEnum>(PropertyIdentifier).ToApplicationTags().First().ToContextTag(0)
            };

            // A null index writes no tag at all, while index 0 still writes a context-1 tag.
            if (PropertyArrayIndex.HasValue)
                tags.Add(
                    new UIntValue(PropertyArrayIndex.Value).ToApplicationTags().First().ToContextTag(1));

            return tags;
        }

        protected bool Equals(BacNetPropertyReference other)
        {
            return PropertyIdentifier == other.PropertyIdentifier
                && PropertyArrayIndex == other.PropertyArrayIndex;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((BacNetPropertyReference) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null PropertyArrayIndex hashes to 0 through Nullable.GetHashCode.
                return ((int) PropertyIdentifier*397) ^ PropertyArrayIndex.GetHashCode();
            }
        }

        public static bool operator ==(BacNetPropertyReference left, BacNetPropertyReference right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(BacNetPropertyReference left, BacNetPropertyReference right)
        {
            return !Equals(left, right);
        }
    }
}
