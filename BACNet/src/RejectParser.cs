/*
 * Decodes a Reject PDU. The header must be exactly 0x60, and two bytes follow: the invoke id and
 * the reject reason.
 */
using System;
using System.IO;

namespace BACNet
{
    public class RejectParser : IPduParser
    {
        public Pdu Parse(byte header, Stream stream, bool deepParse = false)
        {
            // The whole byte is compared, so any bits set in the low nibble are rejected too.
            if (header != 0x060) throw new ArgumentException("byte header does not meet expectations", nameof(header));

            var reject = new RejectPdu();
            reject.InvokeId = (byte)stream.ReadByte();
            reject.RejectReason = (RejectReasonEnum)stream.ReadByte();

            return reject;
        }


    }

}
