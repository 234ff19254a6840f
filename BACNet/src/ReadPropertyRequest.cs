/*
 * A ReadProperty request naming an object, a property and an optional array index. GetBytes
 * encodes each field as an application tag, converts it to context tag 0, 1 or 2, and joins their
 * bytes in that order. Equality needs the same runtime type and equal fields. The hash code mixes
 * the same fields.
 */
using System.Collections.Generic;
using System.Linq;

namespace BACNet
{
    public class ReadPropertyRequest : ConfirmedServiceRequest
    {
        public ReadPropertyRequest()
        {
        }

        /// <summary>
        /// A null arrayIndex means the whole property is requested, so no tag 2 is written.
        /// </summary>
        public ReadPropertyRequest(ObjectIdentifier objectIdentifier, PropertyIdEnum property, uint? arrayIndex = null)
        {
            this.ObjectIdentifier = objectIdentifier;
            PropertyIdentifier = property;
            PropertyArrayIndex = arrayIndex;
        }

        public ObjectIdentifier ObjectIdentifier { get; set; }
        public PropertyIdEnum PropertyIdentifier { get; set; }

        public uint? PropertyArrayIndex { get; set; }

        public override List<byte> GetBytes()
        {
            var tags = new List<Tag>
            {
                this.ObjectIdentifier.ToApplicationTags().First().ToContextTag(0),
                new EnumValue<PropertyIdEnum>(PropertyIdentifier).ToApplicationTags().First().ToContextTag(1)
            };

            if (PropertyArrayIndex.HasValue)
                tags.Add(new UIntValue(PropertyArrayIndex.Value).ToApplicationTags().First().ToContextTag(2));

            // The order of the tags gives the order on the wire: object, property, then the
            // optional index.
            return tags.SelectMany(tag => tag.GetBytes())
                .ToList();
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so a subclass with the same fields is not
            // equal.
            return obj.GetType() == GetType() && Equals((ReadPropertyRequest)obj);
        }

        protected bool Equals(ReadPropertyRequest other)
        {
            // Object identifiers are compared with the static Equals, so two null identifiers
            // count as equal.
            return Equals(ObjectIdentifier, other.ObjectIdentifier) && PropertyIdentifier == other.PropertyIdentifier && PropertyArrayIndex == other.PropertyArrayIndex;
        }

        public override int GetHashCode()
        {

            // Multiplying by 397 can overflow, and unchecked lets it wrap instead of throwing.
            unchecked
            {
                int hashCode = ObjectIdentifier?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (int)PropertyIdentifier;
                // A missing index hashes like index 0, and indexes above int.MaxValue wrap to
                // negative values.
                hashCode = (hashCode * 397) ^ (int)PropertyArrayIndex.GetValueOrDefault();
                return hashCode;
            }
            
        }
    }
}
