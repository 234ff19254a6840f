/*
 * Reads BACnet enumerated values as members of T. Parse needs exactly one value tag and returns
 * null for a Null tag, while ParseArray converts every sub-tag through ToEnum with no Null check.
 */
using BACNet.Models;
using System;

namespace BACNet
{
	public class EnumValueParser<T> : PropValueParserBase where T : struct, IConvertible
	{
		public override PropertyValue Parse(ComplexTag tag)
		{
			Tag[] subTags = tag.SubTags;
			if (subTags.Length != 1)
				throw new ParsingException("Expected 1 tag of value");

			var valueTag = subTags[0] as AppTag;
			if (valueTag.TagType == AppTag.TypeEnum.Null) return null; // Value not avalible

			return new EnumValue<T>(valueTag.ToEnum<T>());
		}

		public override ArrayBase ParseArray(ComplexTag tag)
		{
			var result = new Models.Array<EnumValue<T>>();
			foreach (AppTag subTag in tag.SubTags)
			{
				result.Add(new EnumValue<T>(subTag.ToEnum<T>()));
			}
			return result;
		}
	}
}
