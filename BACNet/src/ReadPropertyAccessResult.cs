/*
 * Holds the outcome of reading one property inside a multiple-property read: a value or an access
 * error, plus the property id and optional array index. GetTags encodes the id as context tag 2
 * and, when present, the index as context tag 3. It then adds either a constructed tag 4 holding
 * the value or a constructed tag 5 holding the error. Each result constructor sets one of Value
 * and AccessError; the parameterless one sets neither.
 */
using System.Collections.Generic;
using BACNet.Models;
using System.Linq;

namespace BACNet
{
    public class ReadPropertyAccessResult
    {
        public ReadPropertyAccessResult()
        {

        }

        public ReadPropertyAccessResult(PropertyIdEnum propertyId, PropertyValue value, uint? arrayIndex = null)
        {
            PropertyId = propertyId;
            Value = value;
            PropertyArrayIndex = arrayIndex;
        }

        public ReadPropertyAccessResult(PropertyIdEnum propertyId, Error accessError, uint? arrayIndex = null)
        {
            PropertyId = propertyId;
            AccessError = accessError;
            PropertyArrayIndex = arrayIndex;
        }

        public PropertyIdEnum PropertyId { get; set; }

        public uint? PropertyArrayIndex { get; set; }

        public PropertyValue Value { get; set; }

        public Error AccessError { get; set; }

        public List<Tag> GetTags()
        {
            var tags = new List<Tag>
            {
                new EnumValue<PropertyIdEnum>(PropertyId).ToApplicationTags().First().ToContextTag(2)
            };

            if (PropertyArrayIndex.HasValue)
                tags.Add(
                    new UIntValue(PropertyArrayIndex.Value).ToApplicationTags().First().ToContextTag(3));

            // AccessError decides the branch: when both are set, only the error is encoded, and
            // when the error is null, Value is dereferenced and must be set.
            if (AccessError == null)
            {
                // Array values contribute all their element tags through GetAllTags; other values
                // use their own application tags.
                var complexTag = new ComplexTag
                {
                    TagNumber = 4,
                    SubTags = Value.IsArray ? ((ArrayBase) Value).GetAllTags() : Value.ToApplicationTags()
                };

                tags.Add(complexTag); // [4] Property Value opening
            }
            else
            { 
                tags.Add(new ComplexTag
                {
                    TagNumber = 5,
                    SubTags = AccessError.GetTags()
                });
            }
            return tags;
        }

        /// <summary>
        /// All four fields take part, including both Value and AccessError, with null matching
        /// null.
        /// </summary>
        protected bool Equals(ReadPropertyAccessResult other)
        {
            return Equals(AccessError, other.AccessError)
                && PropertyArrayIndex == other.PropertyArrayIndex
                && PropertyId == other.PropertyId
                && Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ReadPropertyAccessResult) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = AccessError?.GetHashCode() ?? 0;
                hashCode = (hashCode*397) ^ PropertyArrayIndex.GetHashCode();
                hashCode = (hashCode*397) ^ (int) PropertyId;
                hashCode = (hashCode*397) ^ (Value?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public static bool operator ==(ReadPropertyAccessResult left, ReadPropertyAccessResult right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ReadPropertyAccessResult left, ReadPropertyAccessResult right)
        {
            return !Equals(left, right);
        }
    }
}
