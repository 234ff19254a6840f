/*
 * Describes one object and the properties to read from it. It encodes the object id as context tag
 * 0, followed by a constructed tag 1 that encloses the tags of every property reference. Equality
 * compares the object id and the reference list in order, and hashing uses the list's elements so
 * it agrees with equality.
 */
using System.Collections.Generic;
using System.Linq;
using BACNet.Utils;

namespace BACNet
{
    public class ReadAccessSpecification
    {
        public ReadAccessSpecification(ObjectIdentifier objectId, IEnumerable<BacNetPropertyReference> propertyReferences=null)
        {
            ObjectIdentifier = objectId;
            // A null sequence leaves the default empty list in place instead of replacing it.
            if (propertyReferences == null) return;
            foreach (var propertyReference in propertyReferences) ListOfPropertyReferences.Add(propertyReference);
        }

        public ReadAccessSpecification()
        {
        }

        public ObjectIdentifier ObjectIdentifier { get; set; }

        public List<BacNetPropertyReference> ListOfPropertyReferences { get; set; } = new List<BacNetPropertyReference>();

        public List<byte> GetBytes()
        {
            var tags = new List<Tag>
            {
                ObjectIdentifier.ToApplicationTags().First().ToContextTag(0)
            };

            // SubTags is filled after the tag is added to the list, which works because the list
            // holds the same instance.
            var cTag = new ComplexTag { TagNumber = 1 };
            tags.Add(cTag);

            var ctags = new List<Tag>();
            // An empty reference list still yields the constructed tag, with no sub-tags.
            foreach (var prr in ListOfPropertyReferences)
            {
                ctags.AddRange(prr.GetTags());
            }
            cTag.SubTags = ctags.ToArray();

            // The bytes of each tag are concatenated in list order.
            return tags.SelectMany(tag => tag.GetBytes()).ToList();
        }

        protected bool Equals(ReadAccessSpecification other)
        {
            return Equals(ObjectIdentifier, other.ObjectIdentifier) && ListOfPropertyReferences.SequenceEqual(other.ListOfPropertyReferences);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ReadAccessSpecification) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The list part of the hash comes from its elements, so equal specifications hash
                // alike.
                return ((ObjectIdentifier?.GetHashCode() ?? 0)*397) ^ ListOfPropertyReferences.EnumHash();
            }
        }

        public static bool operator ==(ReadAccessSpecification left, ReadAccessSpecification right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ReadAccessSpecification left, ReadAccessSpecification right)
        {
            return !Equals(left, right);
        }
    }
}
