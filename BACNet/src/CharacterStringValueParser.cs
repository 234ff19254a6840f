/*
 * Decodes BACnet character strings whose first content octet names the character set and whose
 * remaining octets hold the text. GetText does the decoding through GetEncoding. Parse and
 * ParseArray both store that first octet as the value's EncodingType. Parse has no Null-tag case,
 * unlike the other value parsers here.
 */
using BACNet.Models;
using System;
using System.Linq;
using System.Text;

namespace BACNet
{
	public class CharacterStringValueParser : PropValueParserBase
	{
		public override PropertyValue Parse(ComplexTag tag)
		{
			Tag[] subTags = tag.SubTags;
			if (subTags.Length != 1)
				throw new ParsingException("Expected 1 tag of value");

			var valueTag = subTags[0] as AppTag;
			string strValue = GetText(valueTag);
			// GetText has already rejected empty content, so reading Content[0] here cannot fail
			// on length.
			return new CharacterStringValue(strValue) { EncodingType = (CharacterStringValue.EncodingTypeEnum)valueTag.Content[0] };
		}

		public static string GetText(Tag tag)
		{
			if (tag.Content.Length == 0) throw new ParsingException("Expected encoding octet in character string");
			CharacterStringValue.EncodingTypeEnum encoding = (CharacterStringValue.EncodingTypeEnum)tag.Content[0];

			byte[] strBytes = tag.Content.Skip(1).ToArray();
			Encoding enc = GetEncoding(encoding);
			return enc.GetString(strBytes);
		}

		/// <summary>
		/// An octet outside the six listed character sets throws ArgumentOutOfRangeException
		/// instead of falling back to a default. UCS-4 text is decoded big-endian without a
		/// byte-order mark.
		/// </summary>
		private static Encoding GetEncoding(CharacterStringValue.EncodingTypeEnum encodingType)
		{
			switch (encodingType)
			{
				case CharacterStringValue.EncodingTypeEnum.Utf8:
					return Encoding.UTF8;
				case CharacterStringValue.EncodingTypeEnum.Ibm:
					return Encoding.GetEncoding(850);
				case CharacterStringValue.EncodingTypeEnum.JisX0208:
					return Encoding.GetEncoding(20932);
				case CharacterStringValue.EncodingTypeEnum.Ucs4:
					return new UTF32Encoding(true, false);
				case CharacterStringValue.EncodingTypeEnum.Ucs2:
					return Encoding.BigEndianUnicode;
				case CharacterStringValue.EncodingTypeEnum.Iso88951:
					return Encoding.GetEncoding(28591);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Each element is decoded independently and keeps its own encoding octet.
		/// </summary>
		public override ArrayBase ParseArray(ComplexTag tag)
		{
			var result = new Models.Array<CharacterStringValue>();
			foreach (AppTag subTag in tag.SubTags)
			{
				string strValue = GetText(subTag);
				result.Add(new CharacterStringValue(strValue) { EncodingType = (CharacterStringValue.EncodingTypeEnum)subTag.Content[0] });
			}
			return result;
		}
	}
}
