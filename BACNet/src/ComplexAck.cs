/*
 * Models a complex-ack PDU: the base class produces the segmented-PDU bytes and the encoded
 * service ack is appended after them. Equality and hashing add the service ack to the base
 * comparison.
 */
using System.Collections.Generic;

namespace BACNet
{
    public class ComplexAck : SegmentedPdu
	{
		public override PduTypeEnum PduType => PduTypeEnum.ComplexAck;

        public ConfirmedServiceAck ServiceAck { get; set; }

		public override List<byte> GetBytes()
		{
			var bytes = base.GetBytes();
			// ServiceAck must be set before encoding; a null value is only tolerated by Equals and
			// GetHashCode.
			bytes.AddRange(ServiceAck.GetBytes());
		    return bytes;
		}

        /// <summary>
        /// Flag bits for the first header byte: bit 2 marks more segments following and bit 3 a
        /// segmented message.
        /// </summary>
        [System.Flags]
        public enum FstHeaderEnum
        {
            MoreFollows = 4,
            SegmentedMessage = 8
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ComplexAck) obj);
        }

        protected bool Equals(ComplexAck other)
        {
            return base.Equals(other) && Equals(ServiceAck, other.ServiceAck);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null ServiceAck contributes 0 to the hash.
                return (base.GetHashCode()*397) ^ (ServiceAck?.GetHashCode() ?? 0);
            }
        }
    }
}
