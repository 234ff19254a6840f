/*
 * Groups the property read results for one object and serializes them as a byte list. The object
 * identifier becomes context tag 0, followed by a complex tag numbered 1 that holds every result's
 * tags in list order. Equality compares the identifier, and compares the results list through
 * EnumEqls. The hash combines the identifier hash with EnumHash.
 */
using System.Collections.Generic;
using System.Linq;
using BACNet.Utils;

namespace BACNet
{
    public class ReadAccessResult
    {
        public List<ReadPropertyAccessResult> Results { get; set; } = new List<ReadPropertyAccessResult>();

        public ReadAccessResult()
        {
        }

        public ReadAccessResult(ObjectIdentifier objectIdentifier,
            IEnumerable<ReadPropertyAccessResult> readPropertyAccessResults = null)
        {
            ObjectIdentifier = objectIdentifier;
            // A null sequence leaves Results as the empty list created by its initializer.
            if (readPropertyAccessResults == null) return;
            foreach (var item in readPropertyAccessResults)
                Results.Add(item);
        }

        public ObjectIdentifier ObjectIdentifier { get; set; }

        public List<byte> GetBytes()
        {
            // ObjectIdentifier must be set first: its first application tag is read and retagged,
            // so a null identifier throws here.
            var tags = new List<Tag>
            {
                ObjectIdentifier.ToApplicationTags().First().ToContextTag(0),
                new ComplexTag
                {
                    TagNumber = 1,
                    SubTags = Results.SelectMany(res => res.GetTags()).ToArray()
                }
            };

            return tags.SelectMany(tb => tb.GetBytes()).ToList();
        }

        protected bool Equals(ReadAccessResult other)
        {
            return Equals(ObjectIdentifier, other.ObjectIdentifier) && Results.EnumEqls(other.Results);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ReadAccessResult) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null identifier contributes 0, so two results with no identifier hash by their
                // lists alone.
                return ((ObjectIdentifier?.GetHashCode() ?? 0) * 397) ^ Results.EnumHash();
            }
        }

        public static bool operator ==(ReadAccessResult left, ReadAccessResult right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ReadAccessResult left, ReadAccessResult right)
        {
            return !Equals(left, right);
        }
    }
}
