/*
 * Decodes a SimpleAck PDU from two bytes after the header, the invoke id and the service choice.
 */
using System.IO;

namespace BACNet
{
    public class SimpleAckParser : IPduParser
    {
        /// <summary>
        /// The header is not checked here; its type was already used to choose this parser.
        /// </summary>
        public Pdu Parse(byte header, Stream stream, bool deepParse = false)
        {
            var ack = new SimpleAck
            {
                InvokeId = (byte)stream.ReadByte(),
                ServiceChoice = (ConfirmedServiceChoiceEnum)stream.ReadByte(),
            };

            return ack;
        }
    }

}
