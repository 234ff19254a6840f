/*
 * Represents an application tag whose tag number is the value's data type, and encodes it as
 * bytes. The header byte holds the type in the upper four bits and a three-bit length-or-value
 * field in the lower bits. The bytes from GetAdditionalLength follow, then the content. Boolean
 * tags carry their value in the header and omit the content. ToContextTag rewraps the same content
 * under a context number for use inside service encodings.
 */
using System.Collections.Generic;

namespace BACNet
{
    public class AppTag : Tag
    {
        /// <summary>
        /// Member order matters: each name's position is the tag number written to the header, from
        /// Null at 0 to ObjectIdentifier at 12.
        /// </summary>
        public enum TypeEnum
        {
            Null,
            Boolean,
            UnsignedInteger,
            SignedInteger,
            Real,
            Double,
            OctetString,
            CharacterString,
            BitString,
            Enumerated,
            Date,
            Time,
            ObjectIdentifier
        }

        public TypeEnum TagType { get; set; }

        public override byte TagNumber
        {
            get { return (byte) TagType; }
            set { TagType = (TypeEnum) value; }
        }

        public override bool IsClass => false;

        public override byte ValLenType
        {
            get
            {
                // A Boolean's value is the low bit of its first content byte, so content {1} gives
                // 1 and {0} gives 0; Content must hold at least one byte.
                if (TagType == TypeEnum.Boolean)
                    return (byte) (Content[0] & 1);
                return base.ValLenType;
            }
        }

        public override List<byte> GetBytes()
        {
            // The type fills the upper nibble, so Enumerated (9) gives 0x90; masking ValLenType to
            // three bits keeps bit 3 at 0 for the application class.
            var header = (byte) (TagNumber << 4);
            header |= (byte) (ValLenType & 7);

            var bytes = new List<byte> {header};
            bytes.AddRange(GetAdditionalLength());

            if (Content != null && TagType != TypeEnum.Boolean)
                bytes.AddRange(Content);

            return bytes;
        }

        public ContextTag ToContextTag(int index)
        {
            return new ContextTag {TagNumber = (byte) index, Content = Content};
        }

        protected bool Equals(AppTag other)
        {
            return base.Equals(other) && TagType == other.TagType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((AppTag) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (base.GetHashCode()*397) ^ (int) TagType;
            }
        }

        public static bool operator ==(AppTag left, AppTag right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AppTag left, AppTag right)
        {
            return !Equals(left, right);
        }
    }
}
