/*
 * Holds a raw byte sequence as a property value. GetValue hands back the array itself, and
 * ToApplicationTags wraps it in a single OctetString tag. Equality and hashing combine the base
 * class result with a check of the bytes.
 */
using System;
using BACNet.Models;
using BACNet.Utils;

namespace BACNet
{
    public class OctetStringValue:PropertyValue
    {
        /// <summary>
        /// Leaves Value null until it is set.
        /// </summary>
        public OctetStringValue()
        {
            
        }

        public OctetStringValue(byte[] value)
        {
            Value = value;
        }
        
        public byte[] Value { get; set; }

        public override object GetValue()
        {
            return Value;
        }

        public override AppTag[] ToApplicationTags()
        {
            // The tag content is the same array as Value, not a copy, so later changes to Value
            // show in the tag.
            return new[]
            {
                new AppTag {TagType = AppTag.TypeEnum.OctetString, Content = Value}
            };
        }

        protected bool Equals(OctetStringValue other)
        {
            // Byte contents are compared with EnumEqls rather than by array reference.
            return base.Equals(other) && Value.EnumEqls(other.Value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type is required, so an instance of a subclass never equals an
            // OctetStringValue.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((OctetStringValue) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiplication by 397 wrap on overflow instead of throwing.
                return (base.GetHashCode() * 397) ^ Value.EnumHash();
            }
        }

        public static bool operator ==(OctetStringValue left, OctetStringValue right)
        {
            // The static object.Equals treats two nulls as equal and a single null as unequal
            // before it calls the override.
            return Equals(left, right);
        }

        public static bool operator !=(OctetStringValue left, OctetStringValue right)
        {
            return !Equals(left, right);
        }
    }
}
