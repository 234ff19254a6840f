/*
 * Turns a complex tag holding one application tag, or a list of them, into RealValue objects
 * through ToFloat.
 */
using BACNet.Models;

namespace BACNet
{
    public class RealValueParser : PropValueParserBase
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

            return new RealValue(valTag.ToFloat());
        }

        public override ArrayBase ParseArray(ComplexTag tag)
        {
            var array = new Models.Array<RealValue>();
            // Array elements skip the Null check and are all read with ToFloat.
            foreach (AppTag appTag in tag.SubTags) {
                array.Add(new RealValue(appTag.ToFloat()));
            }

            return array;
        }
    }
}
