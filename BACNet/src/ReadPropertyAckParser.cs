/*
 * Decodes a ReadProperty acknowledgement. It reads context tags 0 to 3: object identifier,
 * property id, an optional array index, and the value. It then looks up the property's value type
 * for that object type. It uses that type to pick the value parser, and the array index decides
 * whether to read a count, one element, or the whole array.
 */
namespace BACNet
{
    public class ReadPropertyAckParser : ServiceAckParserBase
    {
        public override ConfirmedServiceAck Parse(System.IO.Stream stream)
        {
            // Tag 2 is optional, so the dictionary may hold three or four entries.
            var tags = TagParser.ReadSequence(stream, 4);
            var ack = new ReadPropertyAck
            {
                ObjectIdentifier = tags[0].ToObjectIdentifier(),
                PropertyIdentifier = tags[1].ToEnum<PropertyIdEnum>(),
            };

            if (tags.ContainsKey(2)) ack.PropertyArrayIndex = tags[2].ToUInt32();
   
            // The value can only be decoded once the object type and property are known.
            var info = Support.SupportInformation.Instance.GetPropertyInfo(ack.ObjectIdentifier.ObjectType, ack.PropertyIdentifier);
            ack.PropertyValue = ReadPropertyValue(tags[3] as ComplexTag, info, ack.PropertyArrayIndex);
            return ack;
        }

        private Models.PropertyValue ReadPropertyValue(ComplexTag valueTag, Support.PropertyInfo propertyInfo, uint? propertyArrayIndex)
        {
            var supportInformation = Support.SupportInformation.Instance;
            var parser = supportInformation.GetPropertyParser(propertyInfo.ValueType);
            if (propertyInfo.IsArray)
            {
                if (propertyArrayIndex.HasValue)
                {
                    // Index 0 asks for the array's length, so it is read as a count; any other
                    // index is a single element of the array's value type.
                    return propertyArrayIndex.Value == 0 ? supportInformation.CountValueParser.Parse(valueTag) : parser.Parse(valueTag);
                }
                else
                {
                    // With no index the whole array was returned, so every sub-tag is decoded.
                    return parser.ParseArray(valueTag);
                }
            }
            return parser.Parse(valueTag);
        }
    }
}
