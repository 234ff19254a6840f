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

        public override List<byte> GetBytes()
        {
            var bytes = base.GetBytes();
            bytes.Add(SequenceNumber);
            bytes.Add(ActualWindowSize);
            return bytes;
        }
    }
}
