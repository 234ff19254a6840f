/*
 * Turns a complex tag holding one application tag, or a list of them, into IntValue objects
 * through ToInt32.
 */
using BACNet.Models;

namespace BACNet
{
    public class IntPropValueParser : PropValueParserBase
    {
        public override PropertyValue Parse(ComplexTag tag)
        {
            var subTags = tag.SubTags;
            // Exactly one sub-tag is required, and a Null tag yields null.
            if (subTags.Length != 1)
                throw new ParsingException("Expected 1 tag of value");

            var valTag = subTags[0] as AppTag;
            if (valTag.TagType == AppTag.TypeEnum.Null)
                return null;

            return new IntValue(valTag.ToInt32());
        }

        public override ArrayBase ParseArray(ComplexTag tag)
        {
            var array = new Models.Array<IntValue>();
            // Array elements skip the Null check and are all read with ToInt32.
            foreach (AppTag appTag in tag.SubTags) {
                array.Add(new IntValue(appTag.ToInt32()));
            }

            return array;
        }
    }
}
