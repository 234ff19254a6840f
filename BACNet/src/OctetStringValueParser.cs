/*
 * Reads BACnet octet strings. Single values and array elements both pass through
 * GetOctetPropertyValue, so a Null tag gives null either way. Any other non-octet-string type
 * throws a ParsingException.
 */
using BACNet.Models;
using System;
using System.Linq;

namespace BACNet
{
	public class OctetStringValueParser : PropValueParserBase
	{
		public override PropertyValue Parse(ComplexTag tag)
		{
			Tag[] subTags = tag.SubTags;
			if (subTags.Length != 1)
				throw new ParsingException("Expected 1 tag of value");

			return GetOctetPropertyValue((AppTag)subTags[0]);
		}

		private static OctetStringValue GetOctetPropertyValue(AppTag primValueTag)
		{
			if (primValueTag.TagType == AppTag.TypeEnum.Null) return null; // Value not avalible
			if (primValueTag.TagType != AppTag.TypeEnum.OctetString)
				throw new ParsingException(String.Format("Expected tag of type {0}", AppTag.TypeEnum.OctetString));

			// The content bytes are copied into a new array before wrapping.
			return new OctetStringValue(primValueTag.Content.ToArray());
		}

		public override ArrayBase ParseArray(ComplexTag tag)
		{
			var result = new Models.Array<OctetStringValue>();
			foreach (AppTag subTag in tag.SubTags)
			{
				result.Add(GetOctetPropertyValue(subTag));
			}
			return result;
		}
	}
}
