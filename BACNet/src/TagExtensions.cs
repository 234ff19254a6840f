/*
 * Converts the content of a tag into .NET values. Content arrives in network byte order, most
 * significant byte first. ToObjectIdentifier reverses the bytes on little-endian machines and
 * splits the 32-bit word. The numeric converters pass the content through NetHelper.ToLocalFormat
 * and a completion helper before using BitConverter.
 */
using System;
using System.Linq;
using BACNet.Utils;

namespace BACNet
{
    public static class TagExtensions
    {
        public static ObjectIdentifier ToObjectIdentifier(this Tag tag)
        {
            var bytes = tag.Content;
            // On little-endian machines the bytes are reversed, and at least four bytes are
            // needed.
            if (BitConverter.IsLittleEndian) bytes = bytes.Reverse().ToArray();
            var word = BitConverter.ToUInt32(bytes, 0);
            // The top 10 bits hold the object type; for example, 0x00C00001 gives type 3 and
            // instance 1.
            var objectType = (ObjectTypeEnum)(word >> 22);
            var instanceNumber = word & ObjectIdentifier.MaxInstanceNumber;
            return new ObjectIdentifier(objectType, instanceNumber);
        }

        public static PropertyIdEnum ToPropertyIdentifier(this Tag tag)
        {
            return tag.ToEnum<PropertyIdEnum>();
        }

        public static UInt64 ToUInt64(this Tag tag)
        {
            return BitConverter.ToUInt64(NetHelper.ToLocalFormat(tag.Content).CompleteTo(8), 0);
        }

        public static UInt32 ToUInt32(this Tag tag)
        {
            return BitConverter.ToUInt32(NetHelper.ToLocalFormat(tag.Content).CompleteTo(4), 0);
        }

        public static Int32 ToInt32(this Tag tag)
        {
            // A different completion helper is used here than for the unsigned converters.
            return BitConverter.ToInt32(NetHelper.ToLocalFormat(tag.Content).CompleteWithZerosAndFfsTo(4), 0);
        }

        public static float ToFloat(this Tag tag)
        {
            var content = NetHelper.ToLocalFormat(tag.Content).CompleteTo(4).ToArray();
            return BitConverter.ToSingle(content, 0);
        }

        public static double ToDouble(this Tag tag)
        {
            var content = NetHelper.ToLocalFormat(tag.Content).CompleteTo(8).ToArray();
            return BitConverter.ToDouble(content,0);
        }

        public static UInt16 ToUInt16(this Tag tag)
        {
            return BitConverter.ToUInt16(NetHelper.ToLocalFormat(tag.Content).CompleteTo(2), 0);
        }

        public static T ToEnum<T>(this Tag tag)
        {
            // Enums are read as 8-byte signed integers before conversion.
            var content = NetHelper.ToLocalFormat(tag.Content).CompleteTo(8).ToArray();
            var value = BitConverter.ToInt64(content, 0);
            // Enum.ToObject accepts numbers not defined in T, so unknown ids come back as unnamed
            // enum values.
            return (T)Enum.ToObject(typeof(T), value);
        }
    }
}
