/*
 * Decodes an Abort PDU. It checks that the type nibble is 7, takes the server flag from the low
 * nibble, and then reads the invoke id byte and the reason byte.
 */
using System;
using System.IO;

namespace BACNet
{
    public class AbortPduParser : IPduParser
    {
        public Pdu Parse(byte header, Stream stream, bool deepParse = false)
        {
            // Only the high nibble is checked here; the low nibble carries the server flag.
            if ((header & 0xF0) != 0x070) throw new ArgumentException("byte header does not meet expectations", nameof(header));

            var abort = new APDUs.AbortPdu
            {
                Server = (header & 0x0F) == 1,
                InvokeId = (byte)stream.ReadByte(),
                Reason = (Models.AbortReason)stream.ReadByte()
            };

            return abort;
        }
    }

}
