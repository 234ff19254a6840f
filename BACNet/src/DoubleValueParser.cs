/*
 * Reads BACnet double values: one value tag becomes a DoubleValue and a Null tag becomes null,
 * while each array element is converted without the Null check.
 */
using BACNet.Models;
using System;

namespace BACNet
{
	public class DoubleValueParser : PropValueParserBase
	{
		public override PropertyValue Parse(ComplexTag tag)
		{
			Tag[] subTags = tag.SubTags;
			if (subTags.Length != 1)
				throw new ParsingException("Expected 1 tag of value");

			var valueTag = subTags[0] as AppTag;

			if (valueTag.TagType == AppTag.TypeEnum.Null) return null; // Value not avalible

			return new DoubleValue(valueTag.ToDouble());
		}

		public override ArrayBase ParseArray(ComplexTag tag)
		{
			var result = new Models.Array<DoubleValue>();
			foreach (AppTag subTag in tag.SubTags)
			{
				result.Add(new DoubleValue(subTag.ToDouble()));
			}
			return result;
		}

	}
}
