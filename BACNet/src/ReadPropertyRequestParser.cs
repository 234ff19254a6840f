/*
 * Decodes a ReadProperty request from up to three context tags. Tags 0 and 1 are required; if
 * either is missing, the dictionary lookup throws. Tag 2, the array index, is optional.
 */
namespace BACNet
{
    public class ReadPropertyRequestParser : ServiceRequestParserBase
    {
        public override ConfirmedServiceRequest Parse(System.IO.Stream stream)
        {
            /*
             * Context Specific
             * bytes: 
             * [00] BACnetObjectIdentifier
             * [01] BACnetPropertyIdentifier
             * [02] BACnetArrayIndex
             */

            var tags = TagParser.ReadSequence(stream, 3);
            var request = new ReadPropertyRequest
            {
                ObjectIdentifier = tags[0].ToObjectIdentifier(),
                PropertyIdentifier = tags[1].ToPropertyIdentifier()
            };

            // Without tag 2 the index stays null, meaning the whole property.
            if (tags.ContainsKey(2)) request.PropertyArrayIndex = tags[2].ToUInt32();
            return request;
        }
    }
}
