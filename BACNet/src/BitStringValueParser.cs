/*
 * Turns a BACnet bit-string value tag into a list of enum members, one per set bit, or wraps it
 * unchanged as a raw bit-string value. Parse requires exactly one value tag and maps a Null tag to
 * null. ParseArray converts every sub-tag without that Null check, and the generic form routes
 * both paths through GetValue.
 */
using BACNet.Models;
using System;
using System.Collections;
using System.Linq;

namespace BACNet
{
	public class BitStringValueParser<T> : PropValueParserBase where T : struct, IConvertible
	{
		public override PropertyValue Parse(ComplexTag tag)
		{
			Tag[] subTags = tag.SubTags;

			if (subTags.Length != 1) throw new ParsingException("Expected 1 tag of value");

			var valueTag = subTags[0] as AppTag;

			if (valueTag.TagType == AppTag.TypeEnum.Null) return null; // Value not avalible

			return GetValue(valueTag);
		}

		/// <summary>
		/// Bits are read most significant first, starting from the first data octet, and bit index
		/// i becomes enum value i. Example: content {0x03, 0xA0} gives 3 unused bits and data
		/// 10100000. That leaves 5 counted bits, and indices 0 and 2 yield enum values 0 and 2.
		/// </summary>
		private BitStringValue<T> GetValue(AppTag valueTag)
		{
			byte[] bytes = valueTag.Content;
			if (bytes.Length == 0) throw new ParsingException("Expected unused bits octet in bit string");
			byte bitsPadding = bytes[0]; // First octet contains the amount of bits that are unused by the value!

			// BitArray stores each byte's bits least significant first. Reversing the bytes here
			// and then the bools below gives most-significant-first order across the whole string.
			BitArray bits = new BitArray(bytes.Skip(1).Reverse().ToArray());
			bool[] booleanBits = new bool[bits.Length];

			bits.CopyTo(booleanBits, 0);
			booleanBits = booleanBits.Reverse().ToArray();

			var items = ((bytes.Length - 1) * 8) - bitsPadding;
			var result = new System.Collections.Generic.List<T>();
			for (int index = 0; index < items; index++)
			{
				if (!booleanBits[index]) continue;

				T value = (T)Enum.ToObject(typeof(T), index);
				result.Add(value);
			}

			return new BitStringValue<T>(result);
		}

		public override ArrayBase ParseArray(ComplexTag tag)
		{
			var result = new Models.Array<BitStringValue<T>>();

			foreach (AppTag subTag in tag.SubTags)
				result.Add(GetValue(subTag));

			return result;
		}
	}

	public class BitStringValueParser : PropValueParserBase
	{
		public override PropertyValue Parse(ComplexTag tag)
		{
			Tag[] subTags = tag.SubTags;
			if (subTags.Length != 1)
				throw new ParsingException("Expected 1 tag of value");

			var valueTag = subTags[0] as AppTag;
			if (valueTag.TagType == AppTag.TypeEnum.Null) return null; // Value not avalible

			// The whole content, including the unused-bits octet, goes to the value unchanged.
			return new BitStringValue(valueTag.Content);
		}

		public override ArrayBase ParseArray(ComplexTag tag)
		{
			var result = new Models.Array<BitStringValue>();
			foreach (AppTag subTag in tag.SubTags)
			{
				result.Add(new BitStringValue(subTag.Content));
			}
			return result;
		}

	}
}
