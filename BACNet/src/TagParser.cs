/*
 * Reads tags from a stream. Each tag begins with a header byte, which may be followed by an
 * extended tag number, extended length bytes and then content. ReadTag looks at the header. It
 * dispatches to ReadComplexTag for opening tags, which collects nested tags up to the matching
 * close tag, or to ReadPrimitiveTag. ReadSequence collects context tags into a dictionary keyed by
 * tag number. ReadAppSequence and ReadAppTag read application tags only. GetContent and GetLength
 * turn the length field into a byte count and read that many bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BACNet
{
    public static class TagParser
    {
        public static Dictionary<byte, ContextTag> ReadSequence(Stream stream, int length)
        {
            var dictionary = new Dictionary<byte, ContextTag>();
            for (var i = 0; i < length; i++)
            {
                // The cast throws if an application tag shows up where a context tag is expected.
                var tag = (ContextTag)ReadTag(stream);
                // End of stream ends the sequence early, so later keys may be missing.
                if (tag == null) break;
                // The counter jumps to the tag's number, so gaps from skipped optional tags are
                // allowed. Reading ends once a tag numbered length-1 or higher is read; for
                // example, with length 4, tags 0,1,3 stop after tag 3.
                i = tag.TagNumber;
                dictionary[tag.TagNumber] = tag;
            }

            return dictionary;
        }

        public static Tag ReadTag(Stream stream)
        {
            var header = stream.ReadByte();
            // ReadByte returns -1 at end of stream, which is reported as a null tag.
            if (header < 0) return null;
            var tagHeader = new TagHeader((byte)header);
            return tagHeader.IsComplexOpenTag ? ReadComplexTag(stream, tagHeader) : ReadPrimitiveTag(stream, tagHeader);
        }

        public static Tag ReadPrimitiveTag(Stream stream, TagHeader tagHeader)
        {
            var tagNumber = GetTagNumber(stream, tagHeader);
            var content = GetContent(stream, tagHeader);

            // The class bit picks a context tag; otherwise the tag is an application tag.
            return tagHeader.IsClass
                ? new ContextTag {TagNumber = tagNumber, Content = content}
                : new AppTag
                {
                    TagNumber = tagNumber,
                    Content = content
                };
        }

        private static uint GetLength(Stream stream, TagHeader tagHeader)
        {
            uint length = tagHeader.ValueLengthType;
            // Values 0 to 4 are the length itself.
            if (length <= 4) return length;

            // 5 means the real length is in the next byte; at end of stream, -1 becomes 0xFFFFFFFF
            // and reaches the final throw.
            if (length == 5) length = (uint)stream.ReadByte();
            // A next byte below 254 is the length; for example, 0x0A gives 10.
            if (length < 254) return length;

            // 254 means a 2-byte length follows; for example, 0x01 0x2C gives 300.
            if (length == 254)
            {
                var lengthBytes = new byte[2];
                if (stream.Read(lengthBytes, 0, 2) != 2) throw new ParsingException("Expected 2 length octets");
                // Length octets are big-endian and converted to local order before BitConverter
                // reads them.
                lengthBytes = NetHelper.ToLocalFormat(lengthBytes).ToArray();
                length = BitConverter.ToUInt16(lengthBytes, 0);
                return length;
            }

            // 255 means a 4-byte length follows.
            if (length == 255)
            {
                var lengthBytes = new byte[4];
                if (stream.Read(lengthBytes, 0, 4) != 4) throw new ParsingException("Expected 4 length octets");
                lengthBytes = NetHelper.ToLocalFormat(lengthBytes).ToArray();
                length = BitConverter.ToUInt32(lengthBytes, 0);
                return length;
            }

            throw new ArgumentOutOfRangeException();
        }

        private static byte GetTagNumber(Stream stream, TagHeader tagHeader)
        {
            var t = tagHeader.TagNumber;
            // Tag number 15 in the header means the real number is in the next byte.
            if (t == 15) t = (byte)stream.ReadByte();
            return t;
        }

        public static ComplexTag ReadComplexTag(Stream stream, TagHeader tagHeader)
        {
            var tag = new ComplexTag
            {
                TagNumber = GetTagNumber(stream, tagHeader)
            };


            var childTags = new List<Tag>();
            // Sub-tags are read until a closing tag header; nested opening tags are read
            // recursively.
            for (var subTagHeader = new TagHeader((byte)stream.ReadByte());
                !subTagHeader.IsComplexCloseTag;
                subTagHeader = new TagHeader((byte)stream.ReadByte()))
            {
                var subTag = subTagHeader.IsComplexOpenTag
                    ? ReadComplexTag(stream, subTagHeader)
                    : ReadPrimitiveTag(stream, subTagHeader);
                childTags.Add(subTag);
            }

            tag.SubTags = childTags.ToArray();
            return tag;
        }

        public static AppTag[] ReadAppSequence(Stream stream, int count)
        {
            // Slots stay null if the stream ends before count tags are read.
            var tags = new AppTag[count];
            for (var i = 0; i < count; i++)
            {
                var tag = ReadAppTag(stream);
                if (tag == null) break;
                tags[i] = tag;
            }

            return tags;
        }

        public static AppTag ReadAppTag(Stream stream)
        {
            var header = stream.ReadByte();
            if (header < 0) return null;
            var tagHeader = new TagHeader((byte)header);
            var tagNumber = GetTagNumber(stream, tagHeader);
            // The content is read before the class check, so it is consumed even when this throws.
            var content = GetContent(stream, tagHeader);

            if (tagHeader.IsClass)
                throw new ApplicationException($"Application Tag expected");

            return new AppTag
            {
                TagNumber = tagNumber,
                Content = content
            };
        }

        private static byte[] GetContent(Stream stream, TagHeader tagHeader)
        {
            // An application Boolean carries its value in the length field and has no content
            // octets; 0 gives 0x00 and anything else gives 0x01.
            if (!tagHeader.IsClass &&
                tagHeader.TagNumber == (int)AppTag.TypeEnum.Boolean)
                return tagHeader.ValueLengthType == 0x00
                    ? new byte[] {0x00}
                    : new byte[] {0x01};

            var contLength = GetLength(stream, tagHeader);
            // Non-seekable streams are read in chunks, because the remaining length can't be
            // checked up front.
            if (!stream.CanSeek) return ReadBytes(stream, contLength);
            // Checking against the remaining data stops a bogus large length from allocating a
            // huge buffer.
            if (contLength > stream.Length - stream.Position)
                throw new ParsingException("The length of the tag exceeds the remaining data");
            var content = new byte[contLength];
            stream.Read(content, 0, content.Length);
            return content;
        }

        private static byte[] ReadBytes(Stream stream, uint length)
        {
            using (var buffer = new MemoryStream())
            {
                var chunk = new byte[4096];
                // The buffer grows only with bytes actually received, 4096 at most per read.
                while (buffer.Length < length)
                {
                    var read = stream.Read(chunk, 0, (int)Math.Min(chunk.Length, length - buffer.Length));
                    // The stream ended before the declared length was reached.
                    if (read <= 0) throw new ParsingException("The length of the tag exceeds the remaining data");
                    buffer.Write(chunk, 0, read);
                }
                return buffer.ToArray();
            }
        }
    }
}
