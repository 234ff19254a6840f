using System;
using System.Collections.Generic;
using System.Linq;

namespace BACNet
{
    public class WritePropertyRequest : ConfirmedServiceRequest
    {
        public ObjectIdentifier ObjectIdentifier { get; set; }

        public PropertyIdEnum PropertyIdentifier { get; set; }

        /// <summary>
        /// This parameter shall only be present if the specified property is an array.
        /// The parameter shall have the following values:
        /// ALL - the array elements
        /// null - the whole propertyValue
        /// other than null - the referenced array element
        /// </summary>
        public uint? PropertyArrayIndex { get; set; }

        public BACNet.Models.PropertyValue PropertyValue { get; set; }

        /// <summary>
        /// This parameter is required only when the property referenced is commandable
        /// </summary>
        public uint? Priority { get; set; }

        public WritePropertyRequest()
        {

        }

		/// <summary>
		/// Priority is left null by this constructor and must be set separately for commandable
		/// properties.
		/// </summary>
		public WritePropertyRequest(ObjectIdentifier objectIdentifier, PropertyIdEnum propertyId,
					BACNet.Models.PropertyValue propertyValue, uint? propertyArrayIndex = null)
		{
			ObjectIdentifier = objectIdentifier;
			PropertyIdentifier = propertyId;
			PropertyArrayIndex = propertyArrayIndex;
			PropertyValue = propertyValue;
		}

		/// <summary>
		/// Encodes context tags 0 (object id), 1 (property id), optional 2 (array index) and the
		/// opening/closing tag 3 around the value, and tag 4 (priority) when set, in that order.
		/// </summary>
		public override List<byte> GetBytes()
        {
            //build tags
            var tags = new List<Tag>
            {
                //object id
                ObjectIdentifier.ToApplicationTags().First().
                    ToContextTag(0),
                new EnumValue<PropertyIdEnum>(PropertyIdentifier).ToApplicationTags().First().
                    ToContextTag(1),
            };

            // Tag 2 is emitted only when an index is set; a null index leaves the number sequence
            // 0, 1, 3.
            if (PropertyArrayIndex != null)
            {
                tags.Add(new UIntValue(PropertyArrayIndex.Value).ToApplicationTags().First().
                    ToContextTag(2));
            }

            // The value is wrapped in a complex tag so its application tags keep their own
            // numbering inside context 3.
            var valueTag = new ComplexTag
            {
                TagNumber = 3,
                SubTags = PropertyValue.ToApplicationTags()
            };

            tags.Add(valueTag);

            if (Priority != null)
                tags.Add(new UIntValue(Priority.Value).ToApplicationTags().First().ToContextTag(4));

            //transform to packets
            var packets = tags.Select(tag => tag.GetBytes()).ToList();

            //return unfolded list
            return packets.SelectMany(package => package).ToList();
        }

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != this.GetType()) return false;
			return Equals((WritePropertyRequest)obj);
		}

		/// <summary>
		/// Compares the same five fields that GetHashCode mixes, so equal requests hash equally.
		/// </summary>
		protected bool Equals(WritePropertyRequest other)
		{
			return object.Equals(ObjectIdentifier, other.ObjectIdentifier) 
				&& PropertyIdentifier == other.PropertyIdentifier
				&& PropertyArrayIndex == other.PropertyArrayIndex 
				&& object.Equals(PropertyValue, other.PropertyValue) 
				&& Priority == other.Priority;
		}

		/// <summary>
		/// Multiplying by 397 spreads each field before the XOR; this runs in the default unchecked
		/// context, so overflow wraps rather than throwing.
		/// </summary>
		public override int GetHashCode()
		{
			var result = (ObjectIdentifier != null ? ObjectIdentifier.GetHashCode() : 0);
			result = (result*397)^(int) PropertyIdentifier;
			result = (result*397)^PropertyArrayIndex.GetHashCode();
			result = (result*397)^(PropertyValue != null ? PropertyValue.GetHashCode() : 0);
			result = (result*397)^Priority.GetHashCode();
			return result;
		}
	}
}
