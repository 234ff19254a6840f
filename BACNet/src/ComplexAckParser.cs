/*
 * Parses a complex acknowledgement PDU from a stream, reading the header fields first and then the
 * service body. With deepParse set, the service choice picks the ReadProperty or
 * ReadPropertyMultiple acknowledgement parser. Any other choice, and every call without deepParse,
 * falls back to the generic ServiceAckParserBase.
 */
using System.IO;

namespace BACNet
{
    using System.Collections.Generic;

    public class ComplexAckParser : IPduParser
    {
        /// <summary>
        /// The header must be read first, because it leaves the stream positioned at the service
        /// body.
        /// </summary>
        public Pdu Parse(byte header, Stream stream, bool deepParse = false)
        {
            var result = this.GetComplexAck(header, stream);

            result.ServiceAck = deepParse
                                    ? ParseServiceAck(result.ServiceChoice, stream)
                                    : _defaultAckParser.Parse(stream);
            return result;
        }

        private ComplexAck GetComplexAck(byte header, Stream stream)
        {
            var pdu = new ComplexAck();
            var fstHeader = (ComplexAck.FstHeaderEnum) header;

            pdu.SegmentedMessage = fstHeader.HasFlag(ComplexAck.FstHeaderEnum.SegmentedMessage);
            pdu.MoreFollows = fstHeader.HasFlag(ComplexAck.FstHeaderEnum.MoreFollows);

            // ReadByte returns -1 at end of stream, which the byte cast turns into 255.
            pdu.InvokeId = (byte) stream.ReadByte();

            // Sequence number and window size are present only in segmented messages; reading them
            // otherwise would shift every later field.
            if (pdu.SegmentedMessage) {
                pdu.SequenceNumber = (byte) stream.ReadByte();
                pdu.ProposedWindowSize = (byte) stream.ReadByte();
            }

            // The service choice is the last header byte and decides which body parser runs.
            pdu.ServiceChoice = (ConfirmedServiceChoiceEnum) stream.ReadByte();
            return pdu;
        }

        private ConfirmedServiceAck ParseServiceAck(ConfirmedServiceChoiceEnum serviceChoice, Stream stream)
        {
            ServiceAckParserBase parser;
            if (!_subparsers.TryGetValue(serviceChoice, out parser))
                parser = _defaultAckParser;

            return parser.Parse(stream);
        }


        /// <summary>
        /// Per-instance map from service choice to body parser; a service gets a dedicated parser
        /// only through an entry here.
        /// </summary>
        private readonly Dictionary<ConfirmedServiceChoiceEnum, ServiceAckParserBase> _subparsers = new Dictionary
           <ConfirmedServiceChoiceEnum, ServiceAckParserBase>
            {
                {ConfirmedServiceChoiceEnum.ReadProperty, new ReadPropertyAckParser()},
                {ConfirmedServiceChoiceEnum.ReadPropertyMultiple, new ReadPropertyMultipleAckParser()}
            };

        private readonly ServiceAckParserBase _defaultAckParser = new ServiceAckParserBase();
    }
}
