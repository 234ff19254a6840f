/*
 * Holds a text property value and encodes it as a character-string application tag: one leading
 * byte naming the encoding, then the text bytes. Only the parameterised constructor sets
 * EncodingType explicitly, but the parameterless one ends up with Utf8 too, because that member is
 * 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BACNet.Models;

namespace BACNet
{
    /// <summary>
    /// Value stored as UTF8
    /// </summary>
    public class CharacterStringValue : PropertyValue
    {
        public CharacterStringValue()
        {
        }

        public CharacterStringValue(string value)
        {
            Value = value;
            EncodingType = EncodingTypeEnum.Utf8;
        }

        /// <summary>
        /// Each value is the byte written before the text, so renumbering changes the encoded
        /// output.
        /// </summary>
        public enum EncodingTypeEnum
        {
            Utf8 = 0,
            Ibm = 1,
            JisX0208 = 2,
            Ucs4 = 3,
            Ucs2 = 4,
            Iso88951 = 5
        }

        public string Value { get; set; }

        public override object GetValue() => Value;

        public override AppTag[] ToApplicationTags()
        {
            var bytes = new List<byte> {(byte) EncodingType};
            // The text bytes always come from UTF-8, whatever EncodingType is, and EncodingType
            // only sets the leading byte: "AB" gives 0x00 0x41 0x42. Value must not be null here.
            bytes.AddRange(Encoding.UTF8.GetBytes(Value));

            return new[] {new AppTag {TagType = AppTag.TypeEnum.CharacterString, Content = bytes.ToArray()}};
        }

        public EncodingTypeEnum EncodingType { get; set; }

        protected bool Equals(CharacterStringValue other)
        {
            return EncodingType == other.EncodingType && string.Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((CharacterStringValue) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((int) EncodingType*397) ^ (Value != null ? Value.GetHashCode() : 0);
            }
        }

        public static bool operator ==(CharacterStringValue left, CharacterStringValue right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(CharacterStringValue left, CharacterStringValue right)
        {
            return !Equals(left, right);
        }
    }
}
