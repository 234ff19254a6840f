/*
 * Reads BACnet object identifiers: one value tag gives an ObjectIdentifier, or null for a Null
 * tag. Each array sub-tag is converted directly, without that check.
 */
using BACNet.Models;
using System;

namespace BACNet
{
	public class ObjectIdParser : PropValueParserBase
	{
		public override PropertyValue Parse(ComplexTag tag)
		{
			Tag[] subTags = tag.SubTags;
			if (subTags.Length != 1)
				throw new ParsingException("Expected 1 tag of value");

			var valueTag = subTags[0] as AppTag;

			if (valueTag.TagType == AppTag.TypeEnum.Null) return null; // Value not avalible

			return valueTag.ToObjectIdentifier();

		}

		public override ArrayBase ParseArray(ComplexTag tag)
		{
			var result = new Models.Array<ObjectIdentifier>();
			foreach (AppTag subTag in tag.SubTags)
			{
				result.Add(subTag.ToObjectIdentifier());
			}
			return result;
		}

	}
}
