/*
 * Models a confirmed-request PDU. The GetHeader override sets the segmented-response-accepted bit
 * in the first header byte and appends a second byte packing the maximum segments and maximum APDU
 * length. GetBytes appends the encoded service request after the base bytes.
 */
using System.Collections.Generic;

namespace BACNet
{
    /// <summary>
    /// BACNet pdu, type 0
    /// </summary>
    public class ConfirmedRequestPdu : SegmentedPdu
	{
		public override PduTypeEnum PduType => PduTypeEnum.ConfirmedRequest;

	    public bool SegmentedResponseAccepted { get; set; }

		public MaxSegmentsAccepted MaxSegmentsAccepted { get; set; }

		public MaxApduLengthAccepted MaxApduLengthAccepted { get; set; }

		public ConfirmedServiceRequest ServiceRequest { get; set; }

		public override List<byte> GetBytes()
		{
			List<byte> buffer = base.GetBytes();

			// ServiceRequest must be non-null; its bytes come last.
			buffer.AddRange(ServiceRequest.GetBytes());

			return buffer;
		}

        /// <summary>
        /// Bit values in the first header byte: bit 1 says a segmented response is accepted, and
        /// bits 2 and 3 carry more-follows and segmented-message.
        /// </summary>
        [System.Flags]
        public enum FstHeaderEnum
        {
            SegmentedResponseAccepted = 2,
            MoreFollows = 4,
            SegmentedMessage = 8

        }

	    protected override byte[] GetHeader()
	    {
	        // The base header is copied into a list so a byte can be appended; it must have at
	        // least one byte, since index 0 receives the flag.
	        var buffer = new List<byte>(base.GetHeader());

	        if (SegmentedResponseAccepted)
                buffer[0] |= (byte)FstHeaderEnum.SegmentedResponseAccepted;

	        // Max segments goes in bits 4 to 6 and max APDU length in bits 0 to 3, so segments 2
	        // and length 5 give 0x25. Out-of-range values are masked off, not rejected.
	        var sndHeader = (byte) (((byte) MaxSegmentsAccepted & 0x07) << 4);
	        sndHeader |= (byte) ((byte) MaxApduLengthAccepted & 0x0F);

	        buffer.Add(sndHeader);
	        return buffer.ToArray();
	    }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ConfirmedRequestPdu) obj);
        }

        protected bool Equals(ConfirmedRequestPdu other)
        {
            return base.Equals(other) && SegmentedResponseAccepted == other.SegmentedResponseAccepted && MaxSegmentsAccepted == other.MaxSegmentsAccepted && MaxApduLengthAccepted == other.MaxApduLengthAccepted && Equals(ServiceRequest, other.ServiceRequest);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ SegmentedResponseAccepted.GetHashCode();
                hashCode = (hashCode*397) ^ (int) MaxSegmentsAccepted;
                hashCode = (hashCode*397) ^ (int) MaxApduLengthAccepted;
                hashCode = (hashCode*397) ^ (ServiceRequest != null ? ServiceRequest.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
