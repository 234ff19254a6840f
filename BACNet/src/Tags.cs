/*
 * Encodes tagged values. Tag.GetBytes writes a header byte (tag number in the high nibble, class
 * bit 0x08, length code in the low three bits), then for class tags any extended tag number, then
 * any extended length, then the content. ComplexTag places its subtags between an opening tag and
 * a closing tag of the same number. OpenTag and CloseTag carry no content and fixed codes 6 and 7.
 * TagHeader reads and edits one header byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BACNet.Utils;

namespace BACNet
{
    public abstract class Tag
    {
        /// <summary>
        /// Content shorter than 5 bytes needs no extra length. Lengths 5 to 253 take one byte.
        /// Lengths 254 to 65535 take marker 254 and two big-endian bytes, so 300 bytes give FE 01
        /// 2C. Longer content takes marker 255 and four bytes.
        /// </summary>
        public List<byte> GetAdditionalLength()
        {
            var list = new List<byte>();
            if (Content is null)
                return list;

            var length = Content.Length;

            if (length < 5)
                return list;

            if (length < 254)
            {
                list.Add((byte) length);
                return list;
            }

            byte[] bytes;
            if (length < ushort.MaxValue + 1)
            {
                list.Add(254);
                // In network order the int is 00 00 01 2C for 300, and Skip(2) keeps the low two
                // bytes.
                bytes = BitConverter
                    .GetBytes(length)
                    .ToNetFormat().Skip(2)
                    .ToArray();

                list.AddRange(bytes);
                return list;
            }
            list.Add(255);
            bytes = BitConverter
                .GetBytes(length)
                .ToNetFormat().ToArray();
            list.AddRange(bytes);
            return list;
        }

        public abstract bool IsClass { get; }
        /// <summary>
        /// Lengths 0 to 4 are stored exactly. The code 5 means the real length follows in
        /// GetAdditionalLength. Null content counts as 0.
        /// </summary>
        public virtual byte ValLenType => (byte) Math.Min(5, Content?.Length ?? 0);
        public virtual byte[] Content { get; set; }

        public virtual byte TagNumber { get; set; }

        public virtual List<byte> GetBytes()
        {
            // Tag numbers of 15 or more leave 15 in the header; the number follows it.
            var tagHeader = (byte)(Math.Min((int) TagNumber, 15) << 4);
            if (IsClass)
                tagHeader |= 0b0000_1000;
            // Only the low three bits are used. Class tag 2 with two content bytes gives 0x20 |
            // 0x08 | 2 = 0x2A.
            tagHeader |= (byte)(ValLenType & 0b111);

            var bytes = new List<byte>{ tagHeader };

            // Only class tags write the extra tag-number byte after the header.
            if (IsClass && TagNumber >= 15)
                bytes.Add(TagNumber);

            bytes.AddRange(GetAdditionalLength());

            if (Content != null)
                bytes.AddRange(Content);

            return bytes;
        }

        protected bool Equals(Tag other)
        {
            // Tags are equal when their content bytes, class flag and tag number match. ValLenType
            // is derived from the content, so it is not compared.
            return Content.EnumEqls(other.Content) && IsClass == other.IsClass && TagNumber == other.TagNumber;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((Tag) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Content hashes by its bytes, so tags equal by content hash alike.
                return (Content.EnumHash()*397) ^ TagNumber.GetHashCode();
            }
        }

        public static bool operator ==(Tag left, Tag right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Tag left, Tag right)
        {
            return !Equals(left, right);
        }
    }

    public class ComplexTag : ContextTag
    {
        public Tag[] SubTags { get; set; }

        /// <summary>
        /// The output is the opening tag's bytes, then each subtag's bytes in order, then the
        /// closing tag's bytes.
        /// </summary>
        public override List<byte> GetBytes()
        {
            var tagList = new List<Tag>
            {
                new OpenTag(TagNumber)
            };
            tagList.AddRange(SubTags);
            tagList.Add(new CloseTag(TagNumber));

            var tagBytesList = tagList
                .Select(tag => tag.GetBytes()).ToList();

            return tagBytesList
                .SelectMany(package => package)
                .ToList();
        }

        protected bool Equals(ComplexTag other)
        {
            // Subtags are compared element by element, in order.
            return base.Equals(other) && SubTags.EnumEqls(other.SubTags);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ComplexTag) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (base.GetHashCode()*397) ^ SubTags.EnumHash();
            }
        }

        public static bool operator ==(ComplexTag left, ComplexTag right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ComplexTag left, ComplexTag right)
        {
            return !Equals(left, right);
        }
    }

    public class OpenTag : ContextTag
    {
        public const byte TagCode = 6;

        /// <summary>
        /// Code 6 in the low three bits, with null content, so only the header (and any extended
        /// tag number) is written.
        /// </summary>
        public override byte ValLenType => TagCode;
        public override byte[] Content => null;


        public OpenTag(byte tagNumber)
        {
            TagNumber = tagNumber;
        }
    }

    public class CloseTag : ContextTag
    {
        public const byte TagCode = 7;

        /// <summary>
        /// Code 7 marks the close. Like OpenTag, it adds no length or content bytes.
        /// </summary>
        public override byte ValLenType => TagCode;
        public override byte[] Content => null;

        public CloseTag(byte tagNumber)
        {
            TagNumber = tagNumber;
        }
    }

    public class TagHeader
    {
        /// <summary>
        /// Every property reads or edits bits of this one byte in place, and GetByte returns the
        /// current value.
        /// </summary>
        private byte _tagHeaderByte;

        public TagHeader(byte tagHeaderByte)
        {
            _tagHeaderByte = tagHeaderByte;
        }

        public bool IsClass
        {
            get { return (_tagHeaderByte & 0b0000_1000) != 0; }
            set
            {
                if (value) _tagHeaderByte |= 0b0000_1000;
                else _tagHeaderByte &= 0b1111_0111;
            }
        }

        public byte TagNumber
        {
            // The high nibble, so the result is always 0 to 15.
            get { return (byte)(_tagHeaderByte >> 4); }
            set
            {
                // Numbers above 15 are stored as 15, the value that marks an extended tag number.
                if (value > 15) value = 15;
                _tagHeaderByte &= 0b0000_1111;
                _tagHeaderByte |= (byte)(value << 4);
            }
        }

        public byte ValueLengthType
        {
            get { return (byte)(_tagHeaderByte & 0b111); }
            set
            {
                // Values above 7 cannot fit in three bits, so they become 5, the extended-length
                // code.
                if (value > 7) value = 5;
                _tagHeaderByte &= 0b1111_1000;
                _tagHeaderByte |= value;
            }
        }

        /// <summary>
        /// These match the fixed codes of OpenTag and CloseTag.
        /// </summary>
        public bool IsComplexOpenTag => ValueLengthType == OpenTag.TagCode;
        public bool IsComplexCloseTag => ValueLengthType == CloseTag.TagCode;

        public byte GetByte()
        {
            return _tagHeaderByte;
        }
    }
}
