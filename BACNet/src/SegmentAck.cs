using System.Collections.Generic;

namespace BACNet
{
    /// <summary>
    /// The sequence number and actual window size bytes come after the tracked header, each in one
    /// byte.
    /// </summary>
    public class SegmentAck : TrackedPdu
    {
        public override PduTypeEnum PduType => PduTypeEnum.SegmentAck;

        public bool NegativeAck { get; set; }

        public bool Server { get; set; }

        public byte SequenceNumber { get; set; }

        public byte ActualWindowSize { get; set; }

        /// <summary>
        /// Bit 1 of the first header byte marks a negative ack and bit 0 an ack sent by a server.
        /// </summary>
        protected override byte[] GetHeader()
        {
            var headerBytes = base.GetHeader();
            if (NegativeAck) headerBytes[0] |= 0b0000_0010;
            if (Server) headerBytes[0] |= 0b0000_0001;
            return headerBytes;
        }

        public override List<byte> GetBytes()
        {
            var bytes = base.GetBytes();
            bytes.Add(SequenceNumber);
            bytes.Add(ActualWindowSize);
            return bytes;
        }
    }
}
