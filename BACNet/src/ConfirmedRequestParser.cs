/*
 * Parses a confirmed request PDU: flags from the header byte, a byte of size limits, the invoke
 * id, optional segmentation fields, the service choice, then the request body. With deepParse the
 * service choice selects the ReadProperty, ReadPropertyMultiple or WriteProperty parser.
 * Otherwise, or for any other service, the generic ServiceRequestParserBase reads the body.
 * GetConfirmedRequest is public and reads only the header part, leaving the stream at the body.
 */
using System.IO;

namespace BACNet
{
    using System.Collections.Generic;

    public class ConfirmedRequestParser : IPduParser
    {
        public Pdu Parse(byte header, Stream stream, bool deepParse = false)
        {
            var result = this.GetConfirmedRequest(header, stream);

            result.ServiceRequest = deepParse
                                        ? ParseServiceRequest(result.ServiceChoice, stream)
                                        : _defaultRequestParser.Parse(stream);

            return result;
        }

        public ConfirmedRequestPdu GetConfirmedRequest(byte header, Stream stream)
        {
            var pdu = new ConfirmedRequestPdu();
            var fstHeader = (ConfirmedRequestPdu.FstHeaderEnum) header;

            pdu.SegmentedMessage = fstHeader.HasFlag(ConfirmedRequestPdu.FstHeaderEnum.SegmentedMessage);
            pdu.MoreFollows = fstHeader.HasFlag(ConfirmedRequestPdu.FstHeaderEnum.MoreFollows);
            pdu.SegmentedResponseAccepted = fstHeader.HasFlag(ConfirmedRequestPdu.FstHeaderEnum.SegmentedResponseAccepted);

            // The high nibble is the maximum segment count and the low nibble the maximum APDU
            // length; 0x75 gives 7 and 5 before the enum casts.
            var addPduByte = (byte) stream.ReadByte();

            pdu.MaxSegmentsAccepted = (MaxSegmentsAccepted) (addPduByte >> 4);
            pdu.MaxApduLengthAccepted = (MaxApduLengthAccepted) (addPduByte & 0x0F);

            pdu.InvokeId = (byte) stream.ReadByte();

            // These two bytes exist only when the segmented flag is set, so that flag must be
            // decoded before reading on.
            if (pdu.SegmentedMessage)
            {
                pdu.SequenceNumber = (byte) stream.ReadByte();
                pdu.ProposedWindowSize = (byte) stream.ReadByte();
            }

            // Read last, since everything after it belongs to the service body.
            pdu.ServiceChoice = (ConfirmedServiceChoiceEnum) stream.ReadByte();

            return pdu;
        }

        private ConfirmedServiceRequest ParseServiceRequest(ConfirmedServiceChoiceEnum serviceChoice, Stream stream)
        {
            ServiceRequestParserBase parser;
            if (!_serviceParsers.TryGetValue(serviceChoice, out parser))
                parser = _defaultRequestParser;

            return parser.Parse(stream);
        }

        private readonly Dictionary<ConfirmedServiceChoiceEnum, ServiceRequestParserBase>
            _serviceParsers = new Dictionary<ConfirmedServiceChoiceEnum, ServiceRequestParserBase>
            {
                {ConfirmedServiceChoiceEnum.ReadProperty, new ReadPropertyRequestParser()},
                {ConfirmedServiceChoiceEnum.ReadPropertyMultiple, new ReadPropertyMultipleRequestParser()},
                {ConfirmedServiceChoiceEnum.WriteProperty, new WritePropertyRequestParser()}
            };

        private readonly ServiceRequestParserBase _defaultRequestParser = new ServiceRequestParserBase();
    }
}
