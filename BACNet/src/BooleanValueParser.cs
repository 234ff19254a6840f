/*
 * Turns a complex tag holding one Boolean application tag, or a list of them, into BoolValue
 * objects, reading the boolean from ValLenType, where 0 means false.
 */
using BACNet.Models;

namespace BACNet
{
	public class BooleanValueParser : PropValueParserBase
	{
		public override PropertyValue Parse(ComplexTag tag)
		{
			var subTags = tag.SubTags;
			// Any count other than one sub-tag is rejected, and a Null tag yields null instead of
			// a value.
			if (subTags.Length != 1)
				throw new ParsingException("Expected 1 tag of value");
			var valTag = subTags[0] as AppTag;
			if (valTag.TagType == AppTag.TypeEnum.Null)
				return null;
			if(valTag.TagType != AppTag.TypeEnum.Boolean)
				throw new ParsingException("Type a tag does not meet expectations");

			if (valTag.ValLenType == 0)
				return new BoolValue(false);
			return new BoolValue(true);
		}

		public override ArrayBase ParseArray(ComplexTag tag)
		{
			var array = new Models.Array<BoolValue>();
			// Each sub-tag is cast to AppTag and nonzero ValLenType counts as true, with no type
			// or Null check.
			foreach (AppTag appTag in tag.SubTags) {
				array.Add(new BoolValue(appTag.ValLenType != 0));
			}
			return array;
		}
	}
}
