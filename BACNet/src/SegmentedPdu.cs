/*
 * Adds segmentation fields to a service-tracked PDU. GetHeader takes the base header and sets flag
 * bits in its first byte: 0x08 for a segmented message and 0x04 for more follows.
 * GetSegmentedSection gives the sequence number and proposed window size only when the message is
 * segmented.
 */
namespace BACNet
{
    public class SegmentedPdu : ServiceTrackedPdu
    {
        public bool SegmentedMessage { get; set; }
        public bool MoreFollows { get; set; }
        public byte SequenceNumber { get; set; }
        public byte ProposedWindowSize { get; set; }

        protected override byte[] GetSegmentedSection()
        {
            // When the message is not segmented, neither byte is written, even if the fields are
            // set.
            return SegmentedMessage
                ? new[] {SequenceNumber, ProposedWindowSize}
                : new byte[0];
        }

        protected override byte[] GetHeader()
        {
            var headerBytes = base.GetHeader();

            // The flags are ORed into the first byte the base built. A first byte of 0x00 with
            // both flags set becomes 0x0C.
            if (SegmentedMessage) headerBytes[0] |= 0b0000_1000;
            if (MoreFollows) headerBytes[0] |= 0b0000_0100;
            return headerBytes;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SegmentedPdu) obj);
        }

        protected bool Equals(SegmentedPdu other)
        {
            // All four fields are compared even when the message is not segmented, so a leftover
            // sequence number makes two PDUs unequal.
            return base.Equals(other) && SegmentedMessage == other.SegmentedMessage && MoreFollows == other.MoreFollows && SequenceNumber == other.SequenceNumber && ProposedWindowSize == other.ProposedWindowSize;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ SegmentedMessage.GetHashCode();
                hashCode = (hashCode*397) ^ MoreFollows.GetHashCode();
                hashCode = (hashCode*397) ^ SequenceNumber.GetHashCode();
                hashCode = (hashCode*397) ^ ProposedWindowSize.GetHashCode();
                return hashCode;
            }
        }
    }
}
