/*
 * Decodes a WriteProperty request from up to five context tags. Tags 0 and 1 (object and property)
 * and tag 3 (the value) are required. Tag 2 (array index) and tag 4 (priority) are optional. The
 * value's type comes from looking up the object type and property. The array index then picks
 * count, element or whole-array parsing.
 */
namespace BACNet
{
    public class WritePropertyRequestParser : ServiceRequestParserBase
    {

        public override ConfirmedServiceRequest Parse(System.IO.Stream stream)
        {
            /*
             * Context Specific
             * bytes: 
             * [00] BACnetObjectIdentifier
             * [01] BACnetPropertyIdentifier
             * [02] BACnetArrayIndex
             * [03] Context Specific Type Encoded Value
             * [04] Priority
             */

            var tags = TagParser.ReadSequence(stream, 5);
            var request = new WritePropertyRequest
            {
                ObjectIdentifier = tags[0].ToObjectIdentifier(),
                PropertyIdentifier = tags[1].ToPropertyIdentifier(),
            };


            if (tags.ContainsKey(2)) request.PropertyArrayIndex = tags[2].ToUInt32();

            // The object type and property must be known before the value can be decoded.
            var info = Support.SupportInformation.Instance.GetPropertyInfo(request.ObjectIdentifier.ObjectType, request.PropertyIdentifier);
            // Tag 3 must be a complex tag; with the as-cast, any other tag reaches the parser as
            // null.
            request.PropertyValue = ReadPropertyValue(tags[3] as ComplexTag, info, request.PropertyArrayIndex);

            // Without tag 4 the priority is left unset.
            if (tags.ContainsKey(4)) request.Priority = tags[4].ToUInt32();

            return request;
        }

        private Models.PropertyValue ReadPropertyValue(ComplexTag valueTag, Support.PropertyInfo propertyInfo, uint? propertyArrayIndex)
        {
            var supportInformation = Support.SupportInformation.Instance;
            var parser = supportInformation.GetPropertyParser(propertyInfo.ValueType);
            if (propertyInfo.IsArray)
            {
                if (propertyArrayIndex.HasValue)
                {
                    // An array index of 0 means the value is a count; any other index means one
                    // element.
                    return propertyArrayIndex.Value == 0 ? supportInformation.CountValueParser.Parse(valueTag) : parser.Parse(valueTag);
                }
                else
                {
                    return parser.ParseArray(valueTag);
                }
            }
            return parser.Parse(valueTag);
        }

    }
}
